/*
 * Plays the game through start-up, tutorial, publishing choices, month ends, loss, victory and the
 * in-game options, each test driving one Session by pressing buttons, typing and waiting, then
 * reading node state by path. Most assertions read animation names, and the headless
 * AnimationPlayer runs every animation for one second, so most waits sit just past a whole number
 * of animations. GameData.Instance is read and sometimes set directly as the shared game state,
 * and the saved leaderboard and settings are read back as text. Two tests open a single scene on
 * its own to check how it moves up and down.
 */
using System.IO;
using System.Linq;
using Godot;
using TheMisinformant;
using Xunit;
using static Tests.Session;

namespace Tests
{
    public class GameTests
    {
        /// <summary>
        /// This is the first of the three choice buttons, the StampTruth one in the theory below,
        /// so pressing it publishes the article on the desk.
        /// </summary>
        private const string Publish = Buttons + "/ButtonContainer/Button";
        private const string Paper = "NewspaperScene/AnimationPlayer";

        [Fact]
        public void NewGameBringsTheDeskMusicCalendarAndTheFirstArticle()
        {
            using var s = new Session();
            s.Press("StartUp/Button");
            s.Wait(4.5);
            s.Press("MainMenu/VBoxContainer/Button");
            s.Wait(1.1);
            // 1.1 seconds after New Game the game scene is up, with the newspaper and the monthly
            // report loaded alongside it.
            Assert.IsType<GameScene>(s.Scene);
            Assert.True(s.Has("NewspaperScene") && s.Has("MonthlyReportScene"));
            // The menu music is already fading out when the game arrives, and the game music fades
            // in only half a second later.
            Assert.Equal("MenuMusic_out", s.Last("AudioController/AnimationPlayerMenuMusic"));
            s.Wait(0.5);
            Assert.Equal("GameMusic_in", s.Last("AudioController/AnimationPlayerGameMusic"));
            // The paper has not moved 1.6 seconds into the game; 1.1 seconds later its up
            // animation is running.
            Assert.Equal("", s.Last(Paper));
            s.Wait(1.1);
            Assert.Equal("Newspaper_Up_ani", s.Node<AnimationPlayer>(Paper).CurrentAnimation);
            Assert.False(s.Node<Godot.Timer>("GameScene/TopUI/BG/GameTimer").IsStopped());
            Assert.StartsWith("[b]" + OnDesk.Title, s.Text("NewspaperScene/NewspaperReader"));
            // Press returns false while the paper is still rising; after 1.5 more seconds, enough
            // for the one-second up animation to end, the same press returns true.
            Assert.False(s.Press(Publish));
            s.Wait(1.5);
            Assert.True(s.Press(Publish));
        }

        [Fact]
        public void TutorialStepsThroughItsTextsAndPicturesThenStartsTheGame()
        {
            // tutorial: true makes the new game open the tutorial instead of bringing the paper
            // up, as the empty paper animation below shows.
            using var s = new Session(tutorial: true);
            s.NewGame();
            const string next = "TutorialManager/TutorialPanel/NextButton";
            Assert.StartsWith("Welcome", s.Text("TutorialManager/TutorialPanel/TutorialText"));
            Assert.Equal("", s.Last(Paper));
            s.Press(next);
            Assert.True(s.Node<Sprite2D>("TutorialManager/MoneyUi").Visible);
            s.Press(next);
            Assert.False(s.Node<Sprite2D>("TutorialManager/MoneyUi").Visible);
            Assert.True(s.Node<Sprite2D>("TutorialManager/RepUi").Visible);
            // Two presses have been made, and ten more make twelve, which reach the last text,
            // whose button reads Start.
            for (int i = 2; i < 12; i++) s.Press(next);
            Assert.Equal("Start", s.Text(next));
            Assert.StartsWith("Now you are ready", s.Text("TutorialManager/TutorialPanel/TutorialText"));
            s.Press(next);
            // The tutorial is gone within 0.1 seconds of Start, and by 1.7 seconds the paper has
            // come up.
            s.Wait(0.1);
            Assert.False(s.Has("TutorialManager"));
            s.Wait(1.6);
            Assert.Equal("Newspaper_Up_ani", s.Last(Paper));
        }

        /// <summary>
        /// Each of the three choices leaves its own stamp on the paper.
        /// </summary>
        [Theory]
        [InlineData("Button", "StampTruth")]
        [InlineData("Button2", "StampFix")]
        [InlineData("Button3", "StampFake")]
        public void AChoiceStampsThePaperScoresItAndBringsTheNextArticle(string button, string stamp)
        {
            using var s = new Session();
            s.NewGame();
            s.Wait(1.5);
            var first = OnDesk;
            // Every choice adds one to the month's article count at the moment of the press,
            // before any animation.
            int counted = GameData.Instance.monthlyTotal;
            s.Press(Buttons + "/ButtonContainer/" + button);
            Assert.Equal(counted + 1, GameData.Instance.monthlyTotal);
            Assert.Equal("Stamp_Ani", s.Node<AnimationPlayer>("GameScene/StampAni/AnimationPlayer").CurrentAnimation);
            // After the one-second stamp animation the stamp node sits on the paper.
            s.Wait(1.1);
            Assert.True(s.Has("NewspaperScene/" + stamp));
            // After the first two choices the money label must show the new balance; the third
            // choice's money is not checked.
            if (button != "Button3")
                Assert.Equal($"[center]${GameData.Instance.currentMoneyAmount}[/center]", s.Text("GameScene/TopUI/BG/Money/CurrentMoney"));
            // A second later the paper goes down, and after that one-second animation the stamp is
            // gone, a new article is on the desk and the paper rises again.
            s.Wait(1.0);
            Assert.Equal("Newspaper_Down_ani", s.Node<AnimationPlayer>(Paper).CurrentAnimation);
            s.Wait(1.1);
            Assert.False(s.Has("NewspaperScene/" + stamp));
            Assert.Equal("Newspaper_Up_ani", s.Node<AnimationPlayer>(Paper).CurrentAnimation);
            Assert.NotSame(first, OnDesk);
        }

        [Fact]
        public void MonthEndShowsTheReportAndContinueStartsTheNextMonth()
        {
            using var s = new Session();
            s.NewGame();
            var continueButton = s.Node<Button>(Buttons + "/ContinueButton");
            // The test plays on until the day label reads 28; the calendar then warns that time is
            // short and the ticking sound plays.
            s.PlayUntil(() => s.Text("GameScene/TopUI/BG/Calendar/Day") == "[center]28[/center]", 80);
            Assert.Equal("time_warning", s.Last("GameScene/TopUI/BG/Calendar/CalendarAni"));
            Assert.True(s.Playing("Timer"));
            // The month ends on day 31, when the report flag is set and the calendar animation
            // goes back to RESET.
            s.PlayUntil(() => s.Node<GameScene>("GameScene").isMonthlyReportActive, 15);
            Assert.Equal("[center]31[/center]", s.Text("GameScene/TopUI/BG/Calendar/Day"));
            Assert.Equal("RESET", s.Last("GameScene/TopUI/BG/Calendar/CalendarAni"));
            // The report comes up within 3.5 seconds and shows January of year 1 with the current
            // balance.
            s.Wait(3.5);
            Assert.Equal("Report_Up_ani", s.Last("MonthlyReportScene/AnimationPlayer"));
            const string report = "MonthlyReportScene/MonthlyReportReader/";
            Assert.Equal("[b]Monthly report:[/b] January, Year 1", s.Text(report + "MonthYear"));
            Assert.Equal($"Current balance: ${GameData.Instance.currentMoneyAmount}", s.Text(report + "Balance"));
            // Continue stays disabled for about two seconds after the report is shown.
            Assert.True(continueButton.Disabled);
            s.Wait(2);
            Assert.False(continueButton.Disabled);
            // Next pages to the major-news story and hides the balance, and Back shows the balance
            // again.
            s.Press(Buttons + "/ReportButtonContainer/Next");
            Assert.StartsWith("[b]Major news:[/b]", s.Text(report + "MonthlyReportStory"));
            Assert.False(s.Node<RichTextLabel>(report + "Balance").Visible);
            s.Press(Buttons + "/ReportButtonContainer/Back");
            Assert.True(s.Node<RichTextLabel>(report + "Balance").Visible);
            Assert.True(s.Press(Buttons + "/ContinueButton"));
            // Continuing raises expenses to 35000 for February, from the 30000 that the loss test
            // reads after a reset; the month's article count is 0 once the new paper has risen.
            Assert.Equal(35000, GameData.Instance.expenses);
            Assert.Equal("[center]Feb[/center]", s.Text("GameScene/TopUI/BG/Calendar/Month"));
            Assert.Equal("Report_Down_ani", s.Last("MonthlyReportScene/AnimationPlayer"));
            s.Wait(1.1);
            Assert.Equal("Newspaper_Up_ani", s.Last(Paper));
            Assert.Equal(0, GameData.Instance.monthlyTotal);
        }

        [Fact]
        public void LossAsksForANameSavesItAndMainMenuResetsTheGame()
        {
            using var s = new Session();
            s.NewGame();
            // Without any choice being pressed, 81 seconds of play end the game in a loss, whose
            // reason the transition gives as money.
            s.Wait(81);
            Assert.True(s.Node<GameScene>("GameScene").isEndingLossActive);
            s.Wait(6);
            Assert.True(s.Node<TextureRect>("GameScene/EndingScreenManager/LossScreen").Visible);
            Assert.Equal("money", s.Last("Transition/LossReasonPlayer"));
            var edit = s.Node<LineEdit>(Writer + "/LineEdit");
            Assert.True(edit.Visible);
            // The 27-character name is cut at the LineEdit's MaxLength, so no characters are left
            // and that limit is at most 27.
            s.Host.Type(Writer + "/LineEdit", "Dr. Nobody with a long name");
            Assert.Equal("0 characters left", s.Text(Writer + "/CharCount"));
            // Each Type replaces the whole text: a name with @ is refused with a warning naming
            // that character, then a blank one is refused as empty.
            s.Host.Type(Writer + "/LineEdit", "Ann@");
            s.Host.Enter(Writer + "/LineEdit");
            Assert.Equal("Invalid character detected: '@'", s.Text(Writer + "/Warning"));
            s.Host.Type(Writer + "/LineEdit", "  ");
            s.Host.Enter(Writer + "/LineEdit");
            Assert.Equal("Name is empty. Please enter a valid name.", s.Text(Writer + "/Warning"));
            // Spaces around the name are trimmed before it is saved, and the file holds it as
            // "name": "Anna", with a space after the colon; six seconds later the trash-talk paper
            // quotes it.
            s.Host.Type(Writer + "/LineEdit", " Anna ");
            s.Host.Enter(Writer + "/LineEdit");
            Assert.False(edit.Visible);
            Assert.Contains("\"name\": \"Anna\"", File.ReadAllText(s.LeaderboardFile));
            s.Wait(6);
            Assert.Contains("The former CEO, Anna, has been spotted", s.Text("GameScene/TrashTalkTimes/PaperText"));
            Assert.Equal("fade_in", s.Last("GameScene/EndingScreenManager/Control/AnimationPlayerEndButtons"));
            s.Press("GameScene/EndingScreenManager/Control/ButtonContainer/MainMenuButton");
            // Main Menu resets the game data at once, so expenses are back to 30000 before the
            // one-second transition to the main menu ends.
            Assert.Equal(30000, GameData.Instance.expenses);
            s.Wait(1.1);
            Assert.IsType<MainMenu>(s.Scene);
            Assert.False(s.Has("NewspaperScene") || s.Has("MonthlyReportScene"));
        }

        [Fact]
        public void SixMonthsWinThenContinueReturnsToTheOfficeForMonthSevenAtTheNormalPace()
        {
            using var s = new Session();
            s.NewGame();
            var scene = s.Node<GameScene>("GameScene");
            // Five month-end reports are continued, and the end of the sixth month is the victory.
            for (int month = 1; month < 6; month++)
            {
                s.PlayUntil(() => !s.Node<Button>(Buttons + "/ContinueButton").Disabled, 100);
                s.Press(Buttons + "/ContinueButton");
            }
            s.PlayUntil(() => scene.isEndingVictoryActive, 100);
            // The victory screen, the win music and the company letter have all appeared within 14
            // seconds.
            s.Wait(14);
            Assert.True(s.Node<TextureRect>("GameScene/EndingScreenManager/VictoryScreen").Visible);
            Assert.Equal("WinMusic_in", s.Last("AudioController/AnimationPlayerWinMusic"));
            Assert.Equal("LetterOpen", s.Last("GameScene/CompanyLetter/AnimationPlayer"));

            // On the victory screen Main Menu first asks for confirmation, and Cancel closes that
            // warning.
            s.Press("GameScene/EndingScreenManager/Control/ButtonContainer/MainMenuButton");
            Assert.True(s.Node<TextureRect>("GameScene/EndingScreenManager/Control/WarningBox2").Visible);
            s.Press("GameScene/EndingScreenManager/Control/WarningBox2/Cancel");
            Assert.False(s.Node<TextureRect>("GameScene/EndingScreenManager/Control/WarningBox2").Visible);

            // Continue returns to the office, now with the trophy, and starts July with the paper
            // rising.
            s.Press("GameScene/EndingScreenManager/Control/ButtonContainer/ContinueButton");
            s.Wait(2.5);
            Assert.True(s.Node<TextureRect>("GameScene/Office").Visible);
            Assert.True(s.Node<Sprite2D>("GameScene/Trophy").Visible);
            Assert.Equal("[center]Jul[/center]", s.Text("GameScene/TopUI/BG/Calendar/Month"));
            Assert.Equal("Newspaper_Up_ani", s.Last(Paper));
            // 40 seconds into July the day is 16, so a calendar running faster or slower after the
            // victory would fail here.
            s.Wait(40);
            Assert.Equal("[center]16[/center]", s.Text("GameScene/TopUI/BG/Calendar/Day"));
        }

        [Fact]
        public void InGameOptionsSaveOnBackAndMainMenuAsksBeforeResetting()
        {
            using var s = new Session();
            s.NewGame();
            const string options = "GameScene/CanvasLayer/GameOptions";
            s.Press("GameScene/TopUI/OptionsButton");
            Assert.Equal("Options_Up", s.Last(options + "/AnimationPlayer"));
            // After Back, the FX slider's 0.4 is found in the settings file as SFX=0.4.
            s.Host.Slide(options + "/FxSlider", 0.4);
            s.Press(options + "/Back");
            Assert.Equal("Options_Down", s.Last(options + "/AnimationPlayer"));
            Assert.Contains("SFX=0.4", s.SettingsText);

            s.Press("GameScene/TopUI/OptionsButton");
            s.Press(options + "/MainMenu");
            Assert.True(s.Node<TextureRect>(options + "/WarningBox").Visible);
            s.Press(options + "/WarningBox/Cancel");
            Assert.False(s.Node<TextureRect>(options + "/WarningBox").Visible);
            s.Press(options + "/MainMenu");
            // Reputation is set to 80 by hand so that Yes can be seen resetting it to 50.
            GameData.Instance.currentReputation = 80;
            s.Press(options + "/WarningBox/Yes");
            Assert.Equal(50, GameData.Instance.currentReputation);
            Assert.Equal("Options_Down", s.Last(options + "/AnimationPlayer"));
            // The game scene is still shown 0.9 seconds after Yes and has become the main menu by
            // 2.1 seconds, after the options panel goes down and the transition runs.
            s.Wait(0.9);
            Assert.IsType<GameScene>(s.Scene);
            s.Wait(1.2);
            Assert.IsType<MainMenu>(s.Scene);
        }

        [Theory]
        [InlineData("NewspaperScene", "Newspaper_Up_ani", "Newspaper_Down_ani")]
        [InlineData("MonthlyReportScene", "Report_Up_ani", "Report_Down_ani")]
        public void SceneRootsPlayTheirUpAndDownAnimations(string scene, string up, string down)
        {
            using var s = new Session(scene);
            // A fresh player is put into the scene's _ani field so that the test can read what
            // UpAnimation and DownAnimation start on it.
            var player = new AnimationPlayer { Name = "AnimationPlayer" };
            s.Scene.AddChild(player);
            s.Scene.Set("_ani", player);
            s.Host.Call(scene, "UpAnimation");
            Assert.Equal(up, player.CurrentAnimation);
            s.Host.Call(scene, "DownAnimation");
            Assert.Equal(down, player.CurrentAnimation);
        }

        [Fact]
        public void TrashTalkTimesSlidesToTheCentreAndBack()
        {
            using var s = new Session("TrashTalkTimes");
            var paper = s.Node<TrashTalkTimes>("TrashTalkTimes");
            // The paper starts below the screen at y 800, rises to 185 within 1.2 seconds and
            // slides back, while x stays at 128.
            Assert.Equal(new Vector2(128, 800), paper.Position);
            s.Host.Call("TrashTalkTimes", "UpAnimation");
            s.Wait(1.2);
            Assert.Equal(new Vector2(128, 185), paper.Position);
            s.Host.Call("TrashTalkTimes", "DownAnimation");
            s.Wait(1.2);
            Assert.Equal(new Vector2(128, 800), paper.Position);
        }
    }
}
