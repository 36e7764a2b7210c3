/*
 * Sets up the main menu by looking up five buttons by node path and connecting each one to a
 * handler. Every handler logs a message. It then either switches to a scene file under
 * Welnolio/TestZone or quits the application.
 */
using Godot;

namespace Welnolio;
public partial class M_MainMenu : Control
{
	public override void _Ready()
	{
		Button newGameButton = GetNode<Button>("MenuButtons/NewGameButton");
		Button leaderboardsButton = GetNode<Button>("MenuButtons/LeaderboardsButton");
		Button creditsButton = GetNode<Button>("MenuButtons/CreditsButton");
		Button exitButton = GetNode<Button>("MenuButtons/ExitButton");
		Button settingsButton = GetNode<Button>("SettingsButton"); 

		newGameButton.Pressed += OnNewGamePressed;
		leaderboardsButton.Pressed += OnLeaderboardsPressed;
		creditsButton.Pressed += OnCreditsPressed;
		exitButton.Pressed += OnExitPressed;
		settingsButton.Pressed += OnSettingsPressed; 
	}

	private void OnNewGamePressed()
	{
		GD.Print("New Game Started!");
		// ChangeSceneToFile swaps out the whole current scene, so this menu is removed when the
		// game scene loads.
		GetTree().ChangeSceneToFile("Welnolio/TestZone/M_Game.tscn");
	}

	private void OnLeaderboardsPressed()
	{
		GD.Print("Leaderboards Opened!");
		GetTree().ChangeSceneToFile("Welnolio/TestZone/M_Leaderboards.tscn");
	}

	private void OnCreditsPressed()
	{
		GD.Print("Credits Opened!");
		GetTree().ChangeSceneToFile("Welnolio/TestZone/M_Credits.tscn");
	}

	private void OnExitPressed()
	{
		GD.Print("Exiting Game!");
		// Asks the engine to close the application.
		GetTree().Quit();
	}

	private void OnSettingsPressed()
	{
		GD.Print("Settings Opened!");
		GetTree().ChangeSceneToFile("Welnolio/TestZone/M_Settings.tscn");
	}
}
