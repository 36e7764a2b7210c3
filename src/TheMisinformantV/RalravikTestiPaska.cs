/*
 * Spawns a newspaper scene beside this node, hands it to the stamper and slides it in. Stamping
 * and sliding it out then act on that instance.
 */
using Godot;

namespace TheMisinformantV;
/// <summary>
/// This script is used to spawn the newspaper scene
/// </summary>
public partial class RalravikTestiPaska : Node2D
{
    [Export] public PackedScene newspaper;
    /// <summary>
    /// Holds only the most recent spawn, so spawning again makes stamping and despawning act on the
    /// new paper.
    /// </summary>
    private Node2D _newspaperInstance;

	[Export] public Node2D stamperScene; 

    public void SpawnNewspaper()
	{
		if (newspaper == null)
		{
			GD.PrintErr("Newspaper scene not assigned!");
			return;
		}

		_newspaperInstance = (Node2D)newspaper.Instantiate();
		// It is added to the parent rather than to this node, so the paper becomes a sibling of
		// the spawner.
		GetParent().AddChild(_newspaperInstance);
		GD.Print("Newspaper spawned!");

		
		// The pattern match both checks that the node carries the stamper script and casts it for
		// the calls that follow.
		if (stamperScene is RalravikStampAni stampperScript)
		{
			stampperScript.setNewspaper(_newspaperInstance); 
			GD.Print("Newspaper reference set in stamperScript!");
		}
		else
		{
			GD.PrintErr("No RalravikStampAni script found on stamperScene!");
		}

		
		// The player is looked up as a direct child named "AnimationPlayer". GetNodeOrNull returns
		// null rather than failing when it is missing.
		AnimationPlayer newspaperAnimationPlayer = _newspaperInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
		if (newspaperAnimationPlayer != null)
		{
			newspaperAnimationPlayer.Play("Newspaper_Up_ani");
			GD.Print("Newspaper animation started!");
		}
		else
		{
			GD.PrintErr("No AnimationPlayer found in newspaper scene!");
		}
	}

	public void StampPaper()
	{
		if (stamperScene is RalravikStampAni stampperScript)
		{
			stampperScript.StartStampAni();
		}
		else
		{
			GD.PrintErr("RalravikStampAni script not found on stamperScene!");
		}
	}

	public void DespawnNewspaper()
	{
		AnimationPlayer animationPlayer = _newspaperInstance.GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
		if (animationPlayer != null)
		{
			animationPlayer.Play("Newspaper_Down_ani");
			GD.Print("Newspaper animation started!");
		}
		else
		{
			GD.PrintErr("No AnimationPlayer found in newspaper scene!");
		}
	}
}
