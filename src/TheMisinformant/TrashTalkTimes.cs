using Godot;

namespace TheMisinformant
{
    public partial class TrashTalkTimes : Node2D
    {
        private Vector2 targetPosition;
        private Vector2 initialPosition = new Vector2(128, 800);
        private Tween tween;

        public override void _Ready()
        {
            CalculateTargetPosition();
            Position = initialPosition;
        }

        private void CalculateTargetPosition()
        {

            float viewportHeight = GetViewport().GetVisibleRect().Size.Y;

            float topUIHeight = 53;
            float footerHeight = 41;
            float availableSpaceHeight = viewportHeight - (topUIHeight + footerHeight);

            float sliderHeight = 362;
            // Example: a 720-high viewport leaves 626 free, so Y = 53 + (626 - 362) / 2 = 185.
            float centeredYPosition = topUIHeight + (availableSpaceHeight - sliderHeight) / 2;

            targetPosition = new Vector2(128, centeredYPosition);
        }

        public void UpAnimation()
        {
            // A tween with no step is dropped on its next frame, so it is made here, when a slide is
            // asked for. Both animations append to it while it runs, so they run in call order.
            if (tween == null || !tween.IsValid()) tween = CreateTween();
            tween.TweenProperty(this, "position", targetPosition, 1.0f);
        }

        public void DownAnimation()
        {
            if (tween == null || !tween.IsValid()) tween = CreateTween();
            tween.TweenProperty(this, "position", initialPosition, 1.0f);
        }
    }
}
