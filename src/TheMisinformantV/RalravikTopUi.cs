/*
 * Hides every exported icon when the bar is ready, so each one starts invisible.
 */
using Godot;

namespace TheMisinformantV;

/// <summary>
/// Controls the visibility of the icons on RalravikTopUi.
/// </summary>
public partial class RalravikTopUi : Control
{
    [Export] public TextureRect[] icons;
    public override void _Ready()
    {
        foreach (var icon in icons)
        {
            icon.Visible = false;
        }
    }
}
