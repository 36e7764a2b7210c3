/*
 * Plays the game's ending sequence when Victory or Loss is called. Each one calls the game scene's
 * VictoryOrLoss, waits, and uses the root Transition node to change the office image into the
 * matching end screen. It then spaces out audio cues and animations with timers and finishes by
 * fading in the end buttons. Node references are resolved once in _Ready, so both methods must run
 * after it.
 */
using Godot;
using System;
using TheMisinformant;

namespace TheMisinformant;

public partial class EndingScreenManager : Node2D
{
	[Export] private TextureRect victoryScreen;
	[Export] private TextureRect lossScreen;
	/// <summary>
	/// Loss reads this for both the transition and the newspaper text, so set it before calling
	/// Loss.
	/// </summary>
	public string lossReason = "";

	private TextureRect officeScreen;
	private GameScene gameScene;
	private GameSceneButtons gameSceneButtons;
	private Transition transition;
	private AnimationPlayer aniLetter;
	private AnimationPlayer aniTrashTalk;
	private AnimationPlayer buttonContainerAni;
	private Button continueButton;
	private TTT trashTalk;
	
	


	/// <summary>
	/// Both end screens are hidden here so that only the office shows until an ending runs.
	/// </summary>
	public override void _Ready()
	{

		GD.Print("EndingScreenManager is ready");
		victoryScreen.Visible = false;
		GD.Print("Victory screen visibility is false.");
		lossScreen.Visible = false;
		GD.Print("Loss screen visibility is false.");
		gameScene = GetNode<GameScene>("/root/GameScene");
		gameSceneButtons = GetTree().Root.GetNode<GameSceneButtons>("GameScene/GameSceneButtonsCanvas/GameSceneButtons");
		transition = (Transition)GetNode("/root/Transition");
		officeScreen = GetParent().GetNode<TextureRect>("Office");
		aniLetter = GetParent().GetNode<AnimationPlayer>("CompanyLetter/AnimationPlayer");
		aniTrashTalk = GetParent().GetNode<AnimationPlayer>("TrashTalkTimes/AnimationPlayer");
		buttonContainerAni = GetNode<AnimationPlayer>("Control/AnimationPlayerEndButtons");
		continueButton = GetNode<Button>("Control/ButtonContainer/ContinueButton");
		trashTalk = GetParent().GetNode<TTT>("TrashTalkTimes");
		
	}

	public async void Victory()
	{
		GD.Print("Victory scene function triggered!");
		
		// The continue button is shown only on victory and hidden on loss.
		continueButton.Visible = true;
		gameScene.VictoryOrLoss();
		// processAlways lets these timers keep counting while the scene tree is paused.
		await ToSignal(GetTree().CreateTimer(2.0, processAlways:true), "timeout");
		// This call is not awaited, so the following delays run during the fade and the win music
		// starts 5.3 seconds (0.8 plus 4.5) after it begins.
		transition.VictoryTransition(officeScreen, victoryScreen);
		GD.Print("You beat the game!");

		AudioController.Instance.PlayMusic("Stop");
		await ToSignal(GetTree().CreateTimer(0.8, processAlways:true), "timeout");
		AudioController.Instance.PlayAmbience("WinAmbience");
		
		await ToSignal(GetTree().CreateTimer(4.5, processAlways:true), "timeout");
		AudioController.Instance.PlayMusic("WinMusic");
		aniLetter.Play("LetterOpen");
		AudioController.Instance.PlayPaper1();

		await ToSignal(GetTree().CreateTimer(2.0, processAlways:true), "timeout");
		AudioController.Instance.PlayPaper1();
		await ToSignal(GetTree().CreateTimer(1.0, processAlways:true), "timeout");
		buttonContainerAni.Play("fade_in");


		// The flag clears only after the whole sequence, about 10.3 seconds after the call (2 +
		// 0.8 + 4.5 + 2 + 1).
		gameScene.victoryAlreadyTriggered = false;
		
	}

	public async void Loss()
	{
		GD.Print("Loss scene function triggered!");

		continueButton.Visible = false;

		gameScene.VictoryOrLoss();
		await ToSignal(GetTree().CreateTimer(2.0, processAlways: true), "timeout");

		AudioController.Instance.PlayMusic("Stop");

		// Unlike Victory, this awaits the transition, so the later cues are timed from the end of
		// the fade.
		await transition.LostTransition(officeScreen, lossScreen, lossReason);
		GD.Print("You lost the game!");
		
		trashTalk.SetText(lossReason);
		AudioController.Instance.PlayAmbience("LossAmbience");

		await ToSignal(GetTree().CreateTimer(3.0, processAlways: true), "timeout");
		aniTrashTalk.Play("Trash_Up_ani");
		AudioController.Instance.PlayPaper1();

		await ToSignal(GetTree().CreateTimer(1.0, processAlways:true), "timeout");
		buttonContainerAni.Play("fade_in");

		gameScene.lossAlreadyTriggered = false;
	}
}
