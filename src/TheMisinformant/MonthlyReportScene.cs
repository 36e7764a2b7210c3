/*
 * Plays the report's up and down animations by name on an AnimationPlayer assigned in the editor,
 * and logs an error instead when none is assigned.
 */
using Godot;

namespace TheMisinformant
{
    public partial class MonthlyReportScene : Node2D
    {
        [Export]
        public AnimationPlayer _ani;

        public void UpAnimation()
        {
            if (_ani != null)
            {
                // The animation name must match one in the player's library exactly.
                _ani.Play("Report_Up_ani"); // Play the animation by name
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
                _ani.Play("Report_Down_ani"); // Play the animation by name
            }
            else
            {
                GD.PrintErr("AnimationPlayer not assigned!");
            }
        }
    }
}
