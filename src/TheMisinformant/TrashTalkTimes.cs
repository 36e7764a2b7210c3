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
            tween = CreateTween();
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
            // Both animations append to the one tween made in _Ready, so they run in call order.
            tween.TweenProperty(this, "position", targetPosition, 1.0f);
        }

        public void DownAnimation()
        {
            tween.TweenProperty(this, "position", initialPosition, 1.0f);
        }
    }
}
