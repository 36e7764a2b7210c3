/*
 * Handles the three verdict buttons in the game scene. Each handler locks all three buttons, plays
 * a click sound and a short vibration, and stamps the paper with a stamp index. It then passes the
 * verdict to the answer checker and bumps the matching counter in the shared GameData node. _Ready
 * must run first, because it caches the checker, animation player and GameData the handlers use.
 */
using Godot;
using System.Diagnostics;

namespace TheMisinformant;

public partial class GameSceneButtons : Control
{
	[Export] public HBoxContainer ButtonContainer { get; set; }

	private AnimationPlayer buttonContainerAni;
	
	[Export] public HBoxContainer EditOptionsContainer { get; set; }
	
	private AnswerChecker answerChecker;
	
	private GameData gameData;

	public override void _Ready()
	{
		GD.Print("GameSceneButtons is ready.");
		answerChecker = GetTree().Root.GetNode<AnswerChecker>("GameScene/TopUI/AnswerChecker");
		
		// The row starts hidden; only the fade animations in ToggleButtonVisibility change how it
		// looks afterwards.
		ButtonContainer.Visible = false;
		
		buttonContainerAni = GetNode<AnimationPlayer>("AnimationPlayerGameButtons");
		
		// Explicitly ensure edit options container is hidden on startup
		EditOptionsContainer.Visible = false;
		
		GD.Print("ButtonContainer assigned: ", ButtonContainer != null); // Debug print
		GD.Print("EditOptionsContainer assigned: ", EditOptionsContainer != null); // Debug print

		gameData = (GameData)GetNode("/root/GameData");
	}
	
	public void ToggleButtonVisibility(bool show)
	{
		// The argument is inverted: ToggleButtonVisibility(false) plays "fade_in" and
		// ToggleButtonVisibility(true) plays "fade_out".
		bool isVisible = !show; // Flip the logic
		if (isVisible)
		{
			buttonContainerAni.Play("fade_in");
		}
		 else if (!isVisible)
		 {
			buttonContainerAni.Play("fade_out");
		 }
		
	}

	public void OnAcceptPressed()
	{
		// Disabling all three blocks a second verdict on the same article; nothing in this file
		// re-enables them.
		GetNode<Button>("ButtonContainer/Button").Disabled = true;
		GetNode<Button>("ButtonContainer/Button2").Disabled = true;
		GetNode<Button>("ButtonContainer/Button3").Disabled = true;
		AudioController.Instance.PlayButton();
		
		Input.VibrateHandheld(1, 1);

		// Get game scene
		var gameScene = GetTree().Root.GetNode<GameScene>("GameScene");
		if (gameScene != null)
		{
			// StampAni is looked up as a child of this node's grandparent, not under GameScene.
			var stampThing = GetParent().GetParent().GetNode<StampAni>("StampAni");
			// Stamp index 0 is used for accept, 1 for edit and 2 for reject.
			stampThing.SetStamp(0);
			gameScene.StampPaper();
		}
		else
		{
			GD.PrintErr("gameScene node not found!");
		}
		
		
		// The check and counters still run if GameScene was not found; only the stamp is skipped.
		answerChecker.AcceptAnswerCheck();
		// Each verdict raises its own monthly counter plus both monthlyTotal and overallTotal by
		// one.
		gameData.acceptedArticlesThisMonth++;
		gameData.monthlyTotal++;
		gameData.overallTotal++;
	}
	
	private void OnEditPressed()
	{
		GetNode<Button>("ButtonContainer/Button").Disabled = true;
		GetNode<Button>("ButtonContainer/Button2").Disabled = true;
		GetNode<Button>("ButtonContainer/Button3").Disabled = true;
		AudioController.Instance.PlayButton();
		
		Input.VibrateHandheld(1, 1);

		// Get game scene
		var gameScene = GetTree().Root.GetNode<GameScene>("GameScene");
		if (gameScene != null)
		{
			var stampThing = GetParent().GetParent().GetNode<StampAni>("StampAni");
			stampThing.SetStamp(1);
			gameScene.StampPaper();
		}
		else
		{
			GD.PrintErr("gameScene node not found!");
		}
		
		answerChecker.EditAnswerCheck();
		gameData.fixedArticlesThisMonth++;
		gameData.monthlyTotal++;
		gameData.overallTotal++;
	}

	private void OnRejectPressed()
	{
		GetNode<Button>("ButtonContainer/Button").Disabled = true;
		GetNode<Button>("ButtonContainer/Button2").Disabled = true;
		GetNode<Button>("ButtonContainer/Button3").Disabled = true;
		AudioController.Instance.PlayButton();
		
		Input.VibrateHandheld(1, 1);

		// Get game scene
		var gameScene = GetTree().Root.GetNode<GameScene>("GameScene");
		if (gameScene != null)
		{
			var stampThing = GetParent().GetParent().GetNode<StampAni>("StampAni");
			stampThing.SetStamp(2);
			gameScene.StampPaper();
		}
		else
		{
			GD.PrintErr("gameScene node not found!");
		}
		
		answerChecker.RejectAnswerCheck();
		gameData.rejectedArticlesThisMonth++;
		gameData.monthlyTotal++;
		gameData.overallTotal++;
	}
}
