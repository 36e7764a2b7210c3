/*
 * Plays the newspaper's up and down animations on the assigned player and queues the node for
 * removal.
 */
using Godot;

namespace TheMisinformantV;
/// <summary>
/// Controls UP Down animations of Newspaper scene
/// </summary>
public partial class RalravikNewspaperScene : Node2D
{
	[Export] public AnimationPlayer _ani;

	public void UpAnimation()
	{
		_ani.Play("Newspaper_Up_ani");
	}
	public void DownAnimation()
	{
		_ani.Play("Newspaper_Down_ani");
	}

	public void DestroyNewspaper()
	{
		QueueFree();
	}
}
