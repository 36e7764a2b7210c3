/*
 * Plays the newspaper's raise and lower animations on an AnimationPlayer assigned in the editor,
 * logging an error instead of playing when none is assigned. Callers choose the direction; neither
 * method tracks state.
 */
using Godot;

namespace TheMisinformant
{
    public partial class NewspaperScene : Node2D
    {
        [Export] public AnimationPlayer _ani;

        public void UpAnimation()
        {
            if (_ani != null)
            {
                _ani.Play("Newspaper_Up_ani");
            }
            else
            {
                GD.PrintErr("AnimationPlayer not assigned!");
            }
        }

        public void DownAnimation()
        {
            if (_ani != null)
            {
                _ani.Play("Newspaper_Down_ani");
            }
            else
            {
                GD.PrintErr("AnimationPlayer not assigned!");
            }
        }
    }
}
