/*
 * Exercises several game scenes end to end through a Session helper that boots a named scene,
 * presses buttons by node path, advances time and records output. Each test builds its own Session
 * in a using declaration, so the session is disposed when the test ends. The tests read back label
 * text, node visibility, scene names, last played animations and printed output, and check them
 * against the behaviour the scenes are expected to have. Boot can be called again mid-test to load
 * a different scene in the same session.
 */
using Godot;
using TheMisinformantV;
using Welnolio;
using Xunit;

namespace Tests
{
    public class TestSceneTests
    {
        [Fact]
        public void WelnolioCountsDaysUntilTheMonthEndsAndContinueStartsTheNext()
        {
            using var s = new Session("Welnolio");
            s.Press("M_MainMenu/MenuButtons/NewGameButton");
            // A short wait lets the scene change from the menu take effect before the game's
            // labels are read.
            s.Wait(0.1);
            Assert.Equal("Day 1, Month January", s.Text("M_Game/UI/TimeLabel"));
            Assert.False(s.Node<Button>("M_Game/UI/ContinueButton").Visible);
            // Day 1 to day 31 is 30 ticks. Waiting 31 seconds leaves room for the timer to stop on
            // the last day, after which Continue is expected to appear.
            s.Wait(31);
            Assert.Equal("Day 31, Month January", s.Text("M_Game/UI/TimeLabel"));
            Assert.True(s.Node<Button>("M_Game/UI/ContinueButton").Visible);
            Assert.True(s.Node<Godot.Timer>("M_Game/GameTimer").IsStopped());
            s.Press("M_Game/UI/ContinueButton");
            // After Continue, the month advances and the day restarts. About one second of waiting
            // is expected to give one tick, so the label reads day 2.
            s.Wait(1.05);
            Assert.Equal("Day 2, Month February", s.Text("M_Game/UI/TimeLabel"));
        }

        [Fact]
        public void WelnolioStopsForGoodAtTheEndOfDecember()
        {
            // Boots straight into the game scene, skipping the menu.
            using var s = new Session("M_Game");
            // Runs eleven times, once for each month from January to November, so the session ends
            // up in December. 32 seconds per month exceeds the 31 ticks of any month.
            for (int month = 1; month < 12; month++)
            {
                s.Wait(32);
                s.Press("M_Game/UI/ContinueButton");
            }
            // December is the last month, so Continue stays hidden and only the end-of-year
            // message is printed.
            s.Wait(40);
            Assert.Equal("Day 31, Month December", s.Text("M_Game/UI/TimeLabel"));
            Assert.False(s.Node<Button>("M_Game/UI/ContinueButton").Visible);
            Assert.Contains("End of the year reached!", s.Output);
        }

        [Theory]
        [InlineData("MenuButtons/LeaderboardsButton", "M_Leaderboards")]
        [InlineData("MenuButtons/CreditsButton", "M_Credits")]
        [InlineData("SettingsButton", "M_Settings")]
        public void WelnolioMenuChangesToItsScreensAndExitEnds(string button, string screen)
        {
            using var s = new Session("Welnolio");
            s.Press("M_MainMenu/" + button);
            s.Wait(0.1);
            Assert.Equal(screen, s.Scene.Name.ToString());
            // Reboots the menu scene, because the previous press left the session on another
            // screen.
            s.Boot("Welnolio");
            s.Press("M_MainMenu/MenuButtons/ExitButton");
            Assert.True(s.Host.QuitRequested);
        }

        [Fact]
        public void ZaldatiaCyclesItsImagesTogglesItsRowsAndSetsTheSound()
        {
            using var s = new Session("Zaldatia");
            const string b = "Zaldatia/ButtonScript/";
            // Identifies the shown image by the path of its texture resource.
            string Image() => s.Node<Sprite2D>(b + "ArticleSprite").Texture.ResourcePath;
            Assert.Equal("res://Zaldatia/Images/Background1.png", Image());
            Assert.Equal("MenuMusic_in", s.Last("AudioController/AnimationPlayerMenuMusic"));
            s.Press(b + "ButtonContainer/Accept");
            Assert.Equal("res://Zaldatia/Images/Background2.png", Image());
            s.Press(b + "ButtonContainer/Reject");
            Assert.Equal("res://Zaldatia/Images/Background3.png", Image());
            Assert.False(s.Node<HBoxContainer>(b + "EditOptionsContainer").Visible);
            s.Press(b + "ButtonContainer/Edit");
            Assert.True(s.Node<HBoxContainer>(b + "EditOptionsContainer").Visible);
            Assert.False(s.Node<HBoxContainer>(b + "ButtonContainer").Visible);
            // Option3 is expected to advance the image from Background3 back around to Background1
            // and to restore the main button row.
            s.Press(b + "EditOptionsContainer/Option3");
            Assert.Equal("res://Zaldatia/Images/Background1.png", Image());
            Assert.True(s.Node<HBoxContainer>(b + "ButtonContainer").Visible);
            Assert.False(s.Node<HBoxContainer>(b + "EditOptionsContainer").Visible);

            s.Host.Toggle("Zaldatia/CheckBox");
            AudioController.Instance.PlayMusic("Stop");
            Assert.Equal("MenuMusic_out", s.Last("AudioController/AnimationPlayerMenuMusic"));
            foreach (var (slider, bus) in new[] { ("MasterSlider", "Master"), ("MusicSlider", "music"), ("FxSlider", "sfx1") })
            {
                s.Host.Slide("Zaldatia/" + slider, 0.5);
                // A slider value of 0.5 taken as linear gain is 20·log10(0.5) ≈ -6.02 dB. It is
                // compared to two decimal places on each bus in turn.
                Assert.Equal(-6.02f, AudioServer.GetBusVolumeDb(AudioServer.GetBusIndex(bus)), 2);
            }
            s.Press("Zaldatia/WebsiteButton");
            Assert.Contains("OS.ShellOpen: https://www.university.example/", s.Output);
        }

        [Fact]
        public void CounterCountsArticlesByTypeAndDifficulty()
        {
            using var s = new Session("CounterScript");
            // Carriage returns are stripped so that the expected text matches whatever line
            // endings the output uses.
            Assert.Contains("Fact Articles:\n  Difficulty 1: 2\n  Difficulty 2: 2\n  Difficulty 3: 2\nEdit Articles:", s.Output.Replace("\r", ""));
        }

        [Fact]
        public void CounterLeavesOutOtherTypesAndDifficulties()
        {
            using var s = new Session("MainMenu");
            // The Opinion article and the difficulty 4 article fall outside the counted types and
            // difficulties, so only two of the four entries should be counted.
            s.WriteArticles((1, "Fact", 1), (2, "Opinion", 1), (3, "Edit", 4), (4, "Edit", 2));
            // Boots the counter after the data is written, so it counts these entries.
            s.Boot("CounterScript");
            Assert.Contains("Fact Articles:\n  Difficulty 1: 1\n  Difficulty 2: 0\n  Difficulty 3: 0\nEdit Articles:\n  Difficulty 1: 0\n  Difficulty 2: 1\n  Difficulty 3: 0\n", s.Output.Replace("\r", ""));
        }

        [Fact]
        public void RalravikSpawnsStampsAndDespawnsItsNewspaper()
        {
            using var s = new Session("Ralravik");
            Assert.False(s.Node<TextureRect>("Ralravik/TopUi/Icon1").Visible);
            var light = s.Node<RalravikLightBounce>("Ralravik/Light");
            // Records the starting energy so a later check can confirm the light changed.
            var energy = light.Energy;
            s.Press("Ralravik/SpawnButton");
            Assert.Equal("Newspaper_Up_ani", s.Node<AnimationPlayer>("Ralravik/RalravikNewspaperScene/AnimationPlayer").CurrentAnimation);
            s.Press("Ralravik/StampButton");
            s.Wait(1.1);
            Assert.True(s.Has("Ralravik/RalravikNewspaperScene/StampTruth"));
            // No stamp was chosen before the first press, so index 0 is used, and the stamp added
            // is StampTruth.
            Assert.Contains("No stamp selected before animation, using index 0", s.Output);
            s.Node<RalravikStampAni>("Ralravik/StampAni").SetStamp(2);
            // Index 3 is out of range and is expected to be refused, leaving index 2 selected,
            // which the next stamp shows as StampFake.
            s.Node<RalravikStampAni>("Ralravik/StampAni").SetStamp(3);
            Assert.Contains("Invalid stamp index!", s.Output);
            s.Press("Ralravik/StampButton");
            s.Wait(1.1);
            Assert.True(s.Has("Ralravik/RalravikNewspaperScene/StampFake"));
            s.Press("Ralravik/DespawnButton");
            Assert.Equal("Newspaper_Down_ani", s.Node<AnimationPlayer>("Ralravik/RalravikNewspaperScene/AnimationPlayer").CurrentAnimation);
            s.Wait(1.1);
            Assert.False(s.Has("Ralravik/RalravikNewspaperScene"));
            Assert.NotEqual(energy, light.Energy);
            // Polls in 0.02 second steps, for at most 300 steps, until the light's scale nearly
            // reaches 1.1, then checks its energy to one decimal place.
            for (int i = 0; i < 300 && light.Scale.X < 1.099f; i++) s.Wait(0.02);
            Assert.Equal(1.2f, light.Energy, 1);
            // A long wait lets the logo's animation player reach its Flicker animation.
            s.Wait(10);
            Assert.Equal("Flicker", s.Last("Ralravik/Logo/AnimationPlayer"));
        }
    }
}
