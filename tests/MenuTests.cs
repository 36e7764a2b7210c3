/*
 * Checks the start-up screen, the main menu with its options, credits and leaderboard windows, the
 * settings file, quitting, and the music, ambience and effect calls of AudioController and
 * AudioPlayer. Each test opens a Session, most of them at the main menu, presses, toggles or
 * slides controls by node path, and reads animation names, playing sounds, bus volumes and the
 * saved settings text. Boot opens a scene again within the same session, so values written to the
 * user folder carry over to the next start.
 */
using Godot;
using TheMisinformant;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        private const string Options = "MainMenu/MainMenuOptions";

        [Fact]
        public void StartButtonDissolvesToTheMainMenuWithItsAmbienceMusicLogoAndLamp()
        {
            using var s = new Session();
            Assert.True(s.Press("StartUp/Button"));
            // The start button begins the dissolve at once, and 1.1 seconds later, after that
            // one-second animation, the main menu has replaced the start-up screen.
            Assert.Equal("dissolve", s.Node<AnimationPlayer>("Transition/AnimationPlayer").CurrentAnimation);
            s.Wait(1.1);
            Assert.IsType<MainMenu>(s.Scene);
            Assert.False(s.Has("StartUp"));
            Assert.True(s.Playing("Lamp"));
            // The menu music has not started yet here; three seconds on, it has faded in.
            Assert.Equal("", s.Last("AudioController/AnimationPlayerMenuMusic"));
            var timer = s.Node<Godot.Timer>("MainMenu/Logo/Timer");
            Assert.False(timer.IsStopped());
            // The logo timer waits between 2 and 10 seconds, so the ten-second wait below covers
            // its longest delay before Flicker.
            Assert.InRange(timer.WaitTime, 2, 10);
            var lamp = s.Node<LightBounce>("MainMenu/Lamp");
            float energy = lamp.Energy;
            s.Wait(3);
            Assert.Equal("MenuMusic_in", s.Last("AudioController/AnimationPlayerMenuMusic"));
            Assert.NotEqual(energy, lamp.Energy);
            // Scale and energy pulse together: at the widest the light is brightest.
            for (int i = 0; i < 300 && lamp.Scale.X < 1.099f; i++) s.Wait(0.02);
            Assert.Equal(1.2f, lamp.Energy, 1);
            s.Wait(10);
            Assert.Equal("Flicker", s.Last("MainMenu/Logo/AnimationPlayer"));
        }

        [Fact]
        public void MenuOptionsSetTheTutorialTheBusesAndOpenCreditsAndLeaderboard()
        {
            using var s = new Session("MainMenu", leaderboard: "[{\"name\":\"Ola\",\"year\":1,\"month\":4,\"accuracy\":70}]");
            var settings = s.Node<SettingsManager>("SettingsManager");
            s.Press("MainMenu/VBoxContainer/Button2");
            Assert.Equal("Options_Up", s.Node<AnimationPlayer>(Options + "/AnimationPlayer").CurrentAnimation);

            // Toggling the tutorial checkbox sets the manager's flag and prints a confirmation.
            s.Host.Toggle(Options + "/PlayTutorial");
            Assert.True(settings.PlayTutorial);
            Assert.Contains("Checkbox is checked!", s.Output);

            // Each slider sets its own bus: 0.25 linear is about -12.04 dB, the value
            // Mathf.LinearToDb(0.25f) gives, compared to three decimals.
            foreach (var (slider, bus) in new[] { ("MasterSlider", "Master"), ("MusicSlider", "music"), ("FxSlider", "sfx1") })
            {
                s.Host.Slide(Options + "/" + slider, 0.25);
                Assert.Equal(Mathf.LinearToDb(0.25f), AudioServer.GetBusVolumeDb(AudioServer.GetBusIndex(bus)), 3);
            }
            Assert.Equal((0.25f, 0.25f, 0.25f), (settings.masterLvl, settings.musicLvl, settings.sfxLvl));

            s.Press(Options + "/Credits");
            Assert.True(s.Node<TextureRect>(Options + "/CreditsWindow").Visible);
            s.Press(Options + "/CreditsWindow/Back");
            Assert.False(s.Node<TextureRect>(Options + "/CreditsWindow").Visible);
            s.Press(Options + "/Leaderboard");
            Assert.True(s.Node<TextureRect>(Options + "/LeaderboardWindow").Visible);
            // The leaderboard window shows each entry on three lines: the name, the tenure with
            // the month abbreviated, and the accuracy in percent.
            Assert.Contains("1. Name: Ola\n    Tenure: Year 1, Apr\n    Accuracy: 70 %", s.Text(Options + "/LeaderboardWindow/LeaderboardContent"));
            s.Press(Options + "/LeaderboardWindow/Back");
            Assert.False(s.Node<TextureRect>(Options + "/LeaderboardWindow").Visible);

            s.Press(Options + "/Back");
            Assert.Equal("Options_Down", s.Node<AnimationPlayer>(Options + "/AnimationPlayer").CurrentAnimation);
            // Back writes the settings, the tutorial flag and the slider levels among them.
            Assert.Contains("PlayTutorial=true", s.SettingsText);
            Assert.Contains("Music=0.25", s.SettingsText);
        }

        [Fact]
        public void DefaultsAreWrittenOnTheFirstStartAndTheSavedValuesLoadedOnTheNext()
        {
            // tutorial: null starts without a settings file, so the defaults are written: tutorial
            // on, master 0.5, music 0.6 and SFX 1.0; the Music pattern also accepts extra digits
            // after 0.6.
            using var s = new Session("MainMenu", tutorial: null);
            Assert.Matches(@"^\[Settings\]\n\nPlayTutorial=true\nMaster=0\.5\nMusic=0\.60*\d*\nSFX=1\.0\n$", s.SettingsText);
            Assert.Equal(0.6, s.Node<Godot.Range>(Options + "/MusicSlider").Value, 3);
            s.Host.Slide(Options + "/MusicSlider", 0.3);
            s.Host.Toggle(Options + "/PlayTutorial");
            s.Press(Options + "/Back");

            // Boot opens the main menu again from the saved file, so the slider, the music bus and
            // the tutorial flag come back as they were changed.
            s.Boot("MainMenu");
            Assert.Equal(0.3, s.Node<Godot.Range>(Options + "/MusicSlider").Value, 3);
            Assert.Equal(Mathf.LinearToDb(0.3f), AudioServer.GetBusVolumeDb(AudioServer.GetBusIndex("music")), 3);
            Assert.False(s.Node<CheckBox>(Options + "/PlayTutorial").ButtonPressed);
            Assert.False(s.Node<SettingsManager>("SettingsManager").PlayTutorial);
        }

        [Fact]
        public void SettingsFileThatCannotBeParsedFallsBackToTheDefaultsAndIsRewritten()
        {
            using var s = new Session("MainMenu");
            // A file that is not a config makes the next boot use the defaults and write them
            // back.
            System.IO.File.WriteAllText(System.IO.Path.Combine(s.User, "settings.cfg"), "not a config");
            s.Boot("MainMenu");
            Assert.Equal(0.5f, s.Node<SettingsManager>("SettingsManager").masterLvl);
            Assert.Contains("Master=0.5", s.SettingsText);
        }

        [Fact]
        public void QuitEndsTheProgram()
        {
            using var s = new Session("MainMenu");
            s.Press("MainMenu/VBoxContainer/Button3");
            Assert.True(s.Host.QuitRequested);
        }

        [Theory]
        [InlineData("OptionsMenu", "")]
        [InlineData("ZaldatiaOptionsMenu", "MenuMusic_in")]
        public void OptionsScreensReturnToTheMainMenu(string screen, string music)
        {
            // OptionsMenu starts no menu music, while ZaldatiaOptionsMenu fades it in; both return
            // to the main menu within 0.1 seconds.
            using var s = new Session(screen);
            Assert.Equal(music, s.Last("AudioController/AnimationPlayerMenuMusic"));
            s.Press(screen + "/TextureRect/Button");
            s.Wait(0.1);
            Assert.IsType<MainMenu>(s.Scene);
        }

        [Fact]
        public void MusicFadesByNameAndStopFadesOutOnlyTheLastSong()
        {
            using var s = new Session("MainMenu");
            var audio = AudioController.Instance;
            string Menu() => s.Last("AudioController/AnimationPlayerMenuMusic");
            // Stop with nothing played fades nothing.
            audio.PlayMusic("Stop");
            Assert.Equal("", Menu());
            audio.PlayMusic("MenuMusic");
            Assert.Equal("MenuMusic_in", Menu());
            audio.PlayMusic("GameMusic");
            // Stop fades out only the last song started, GameMusic here, and MenuMusic keeps its
            // fade-in.
            audio.PlayMusic("Stop");
            Assert.Equal("MenuMusic_in", Menu());
            Assert.Equal("GameMusic_out", s.Last("AudioController/AnimationPlayerGameMusic"));
            audio.PlayMusic("WinMusic");
            Assert.Equal("WinMusic_in", s.Last("AudioController/AnimationPlayerWinMusic"));
            // TestMusic does not count as the last song for Stop, which still fades WinMusic out.
            audio.PlayMusic("TestMusic");
            audio.PlayMusic("Stop");
            Assert.Equal("WinMusic_out", s.Last("AudioController/AnimationPlayerWinMusic"));
        }

        [Fact]
        public void AmbiencePlaysByNameAndOnlyLossAndWinAmbienceFadeOut()
        {
            using var s = new Session("MainMenu");
            var audio = AudioController.Instance;
            audio.PlayAmbience("LossAmbience");
            Assert.True(s.Playing("LossAmbience"));
            // Stop fades the loss and win ambience through their own players but leaves the Lamp
            // playing.
            audio.PlayAmbience("Stop");
            Assert.Equal("LossAmb_out", s.Last("AudioController/AnimationPlayerLossAmb"));
            audio.PlayAmbience("WinAmbience");
            audio.PlayAmbience("Stop");
            Assert.Equal("WinAmb_out", s.Last("AudioController/AnimationPlayerWinAmb"));
            audio.PlayAmbience("Lamp");
            audio.PlayAmbience("Stop");
            Assert.True(s.Playing("Lamp"));
            // Sound effects, the button click and the paper sound can all play at the same time.
            audio.PlayFX("Stamp");
            audio.PlayButton();
            audio.PlayPaper1();
            Assert.True(s.Playing("Stamp") && s.Playing("Button") && s.Playing("Paper1"));
        }

        [Fact]
        public void AudioPlayerLoopsUntilStopLoopThenPlaysOutItsPass()
        {
            using var s = new Session("AudioPlayer");
            var player = s.Node<AudioPlayer>("AudioPlayer");
            // A second LoopSound while looping only prints a notice.
            player.LoopSound();
            player.LoopSound();
            Assert.Contains("already looping", s.Output);
            // After 2.5 seconds, longer than one pass of the sound, the loop is still playing;
            // StopLoop lets the current pass finish, and 1.1 seconds later the player is silent.
            s.Wait(2.5);
            Assert.True(player.Playing);
            player.StopLoop();
            Assert.True(player.Playing);
            s.Wait(1.1);
            Assert.False(player.Playing);
            player.PlaySound();
            Assert.True(player.Playing);
        }
    }
}
