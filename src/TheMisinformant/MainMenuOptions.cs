/*
 * Runs the options panel of the main menu. It slides the panel in and out with AnimationPlayer
 * clips, shows or hides the credits and leaderboard windows, and copies the tutorial checkbox into
 * the shared SettingsManager. _Ready resolves that manager before any handler can use it. Every
 * button handler plays the button sound and vibrates first. Settings are saved only in
 * OnBackPressed.
 */
using Godot;

namespace TheMisinformant
{
    public partial class MainMenuOptions : Control
    {
        private SettingsManager settings;

        [Export]
        private CheckBox playTutorial;
        [Export]
        private RichTextLabel leaderboardContent;

        public override void _Ready()
        {
            // The autoload is looked up once by its absolute path, and every handler below relies
            // on it being set.
            settings = GetNode<SettingsManager>("/root/SettingsManager");

            // Actualizar el estado
            playTutorial.ButtonPressed = settings.PlayTutorial;
        }


        public void MainMenuOptionsUp()
        {
            // GetNodeOrNull is used so that a missing player only logs an error instead of failing
            // the lookup.
            var animationPlayer = GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
            if (animationPlayer != null)
            {
                animationPlayer.Play("Options_Up");
                GD.Print("Options up animation started!");
                AudioController.Instance.PlayFX("Report");
            }
            else
            {
                GD.PrintErr("No Up AnimationPlayer found");
            }
        }
        public void OnCheckPressed()
        {
            AudioController.Instance.PlayButton();
            // This gives a 1 ms pulse at full amplitude (1.0) on handhelds.
            Input.VibrateHandheld(1, 1f);
            // The stored flag changes right away but is not saved until OnBackPressed.
            settings.PlayTutorial = playTutorial.ButtonPressed;
        }

        public void OnCreditsPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1f);
            // The window is looked up by its child path on each press. Opening and closing it only
            // changes its visibility.
            TextureRect CreditsWindow = GetNode<TextureRect>("CreditsWindow");
            CreditsWindow.Visible = true;
        }
        public void OnCreditsBackPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1f);
            TextureRect CreditsWindow = GetNode<TextureRect>("CreditsWindow");
            CreditsWindow.Visible = false;
        }
        public void OnLeaderboardPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1f);
            // The text is refreshed before the window is shown, so each opening shows the
            // manager's current data.
            LeaderboardManager.Instance.UpdateLeaderboardText(leaderboardContent);
            TextureRect Leaderboard = GetNode<TextureRect>("LeaderboardWindow");
            Leaderboard.Visible = true;
        }

        public void OnLeaderboardBackPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1f);
            TextureRect Leaderboard = GetNode<TextureRect>("LeaderboardWindow");
            Leaderboard.Visible = false;
        }

        public void OnBackPressed()
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1f);
                var animationPlayer = GetNodeOrNull<AnimationPlayer>("AnimationPlayer");
                if (animationPlayer != null)
                {
                    animationPlayer.Play("Options_Down");
                    // Saving is inside this branch, so it happens only when the AnimationPlayer is
                    // found.
                    settings.SaveSettings();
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
