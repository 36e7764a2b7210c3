/*
 * Sets up the main menu: on ready it wires the three buttons to handlers, looks up the global
 * SceneManager, SceneReferences and Transition nodes under /root, and starts the ambience, then
 * the music three seconds later. The handlers rely on those looked-up references, so each press
 * assumes _Ready has already run.
 */
using Godot;
using System;

namespace TheMisinformant
{
    public partial class MainMenu : Control
    {
        private SceneManager sceneManager;
        private SceneReferences sceneReferences;
        private LeaderboardReader leaderBoard;
        private Transition transition;

        /// <summary>
        /// Declared async void so it can await the timer; Godot treats _Ready as done at the first
        /// await, and the rest runs later.
        /// </summary>
        public override async void _Ready()
        {
            GD.Print("MainMenu is ready.");

            // Connect buttons from the scene
            Button startGameButton = GetNode<Button>("VBoxContainer/Button");
            Button optionsButton = GetNode<Button>("VBoxContainer/Button2");
            Button quitGameButton = GetNode<Button>("VBoxContainer/Button3");

            startGameButton.Pressed += startGameButtonPressed;
            optionsButton.Pressed += optionsButtonPressed;
            quitGameButton.Pressed += quitGameButtonPressed;

            // Get the global SceneManager and SceneReferences instances
            sceneManager = GetNode<SceneManager>("/root/SceneManager");
            sceneReferences = GetNode<SceneReferences>("/root/SceneReferences");
            transition = GetNode<Transition>("/root/Transition");

            if (sceneManager != null)
            {
                GD.Print("SceneManager found.");
            }
            else
            {
                GD.PrintErr("SceneManager not found.");
            }

            if (sceneReferences != null)
            {
                GD.Print("SceneReferences found.");
            }
            else
            {
                GD.PrintErr("SceneReferences not found.");
            }
            
            AudioController.Instance.PlayAmbience("Lamp");
            // The await suspends only this method, not the frame, so the menu is usable while the
            // ambience plays alone for three seconds.
            await ToSignal(GetTree().CreateTimer(3f), "timeout");

            AudioController.Instance.PlayMusic("MenuMusic");
        }

        private void startGameButtonPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1,1);
            
            // Both lookups from _Ready must have succeeded; otherwise only an error is logged and
            // the scene stays unchanged.
            if (sceneManager != null && sceneReferences != null)
            {
                GD.Print("New Game started!");
                transition.ChangeScene("startGame");


            }
            else
            {
                GD.PrintErr("SceneManager or SceneReferences is null, cannot change scene to game started.");
            }
        }
        private void optionsButtonPressed()
{
    // Play the button sound
    AudioController.Instance.PlayButton();
    Input.VibrateHandheld(1,1);
    // Access the MainMenuOptions node and call its MainMenuOptionsUp() method
    var mainMenuOptions = GetNode<MainMenuOptions>("MainMenuOptions");
    mainMenuOptions.MainMenuOptionsUp();

}


        private void quitGameButtonPressed()
        {
            // Unlike the other handlers, no button sound is played before quitting.
            Input.VibrateHandheld(1,1);
            GD.Print("Quitting Game!");
            GetTree().Quit(); // Quit the game
        }
    }
}
