/*
 * Drives the in-game options panel: it slides the panel up and down through its AnimationPlayer
 * and handles the back, main-menu and warning buttons, each with a click sound and a short
 * vibration. Leaving for the main menu goes through a warning box. Confirming resets the game,
 * lowers the panel, waits a second, asks the Transition autoload for the main menu and stops the
 * music. The back button saves settings before lowering the panel.
 */
using Godot;
using System;

namespace TheMisinformant
{
    public partial class GameOptions : Control
    {
        private SceneManager sceneManager;
        private SceneReferences sceneReferences;
        private GameReset gameReset;
        private SettingsManager settings;
        private Transition transition;

        public override void _Ready()
        {
            settings = GetNode<SettingsManager>("/root/SettingsManager");
            sceneManager = GetNode<SceneManager>("/root/SceneManager");
            sceneReferences = GetNode<SceneReferences>("/root/SceneReferences");
            gameReset = GetNode<GameReset>("/root/GameReset");
            transition = GetNode<Transition>("/root/Transition");
        }

        /// <summary>
        /// Set only when an animation actually starts, so it keeps its old value if the
        /// AnimationPlayer child is missing.
        /// </summary>
        public bool gameOptionsIsUp = false;

        public void GameOptionsUp()
        {
            var animPlayer = GetNodeOrNull<AnimationPlayer>("AnimationPlayer");

            if (animPlayer != null)
            {
                animPlayer.Play("Options_Up");
                gameOptionsIsUp = true;
                GD.Print("Options up animation started!");

                AudioController.Instance.PlayFX("Report");
            }
            else
            {
                GD.PrintErr("No Up AnimationPlayer found");
            }
        }

        public void OnMainMenuPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1);

            // Showing the warning box only asks for confirmation; nothing is reset until yes is
            // pressed.
            var warningBox = GetNode<TextureRect>("WarningBox");
            warningBox.Visible = true;
        }

        public async void OnWarningYesPressed()
        {
            // The reset runs first, so it happens even when the animation player is missing or the
            // scene change cannot be made.
            gameReset.ResetGame();
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1);

            var animPlayer = GetNodeOrNull<AnimationPlayer>("AnimationPlayer");

            if (animPlayer != null)
            {
                animPlayer.Play("Options_Down");
                gameOptionsIsUp = false;
                GD.Print("Options down animation started!");
            }
            else
            {
                GD.PrintErr("No Down AnimationPlayer found");
            }

            // The one-second wait gives Options_Down time to play before the scene switches.
            await ToSignal(GetTree().CreateTimer(1.0), "timeout");

            if (sceneManager != null && sceneReferences != null)
            {
                GD.Print("Back to MainMenu started!");
                transition.ChangeScene("mainMenu");
            }
            else
            {
                GD.PrintErr("SceneManager or SceneReferences is null, cannot change scene to main menu.");
            }

            AudioController.Instance.PlayMusic("Stop");
        }

        public void OnWarningCancelPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1);

            var warningBox = GetNode<TextureRect>("WarningBox");
            warningBox.Visible = false;
        }

        public void OnBackPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1);
            // Saving here stores levels such as the one FxSlider writes, so changes are saved when
            // the panel closes, not on every change.
            settings.SaveSettings();

            var animPlayer = GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
            
            if (animPlayer != null)
            {
                animPlayer.Play("Options_Down");
                gameOptionsIsUp = false;
                GD.Print("Options down animation started!");

                AudioController.Instance.PlayFX("Report");
            }
            else
            {
                GD.PrintErr("No Down AnimationPlayer found");
            }
        }   
    }
}
