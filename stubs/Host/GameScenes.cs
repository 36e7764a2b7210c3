// The game scene and the scenes it instantiates (newspaper, monthly report, stamps, tutorial),
// built in code as their .tscn files would hold them.
using Godot;
using TheMisinformant;

namespace Host
{
    public static partial class Scenes
    {
        private static Node GameSceneRoot()
        {
            // Nodes are only named and nested here; as in Godot, none of them gets _Ready until
            // this root is added to the scene tree.
            var root = N<GameScene>("GameScene",
                N<CanvasLayer>("GameSceneButtonsCanvas",
                    N<GameSceneButtons>("GameSceneButtons",
                        N<HBoxContainer>("ButtonContainer", Btn("Button", "Publish"), Btn("Button2", "Fix"), Btn("Button3", "Reject")),
                        N<HBoxContainer>("EditOptionsContainer"),
                        Btn("ContinueButton", "Continue", disabled: true),
                        N<HBoxContainer>("ReportButtonContainer", Btn("Next"), Btn("Back")),
                        N<AnimationPlayer>("AnimationPlayerGameButtons"),
                        N<AnimationPlayer>("AnimationPlayerContinueButton"),
                        N<AnimationPlayer>("AnimationPlayerReportButtons"))),
                N<StampAni>("StampAni", N<Sprite2D>("Stamper"), N<AnimationPlayer>("AnimationPlayer")),
                N<TopUi>("TopUI",
                    N<TextureRect>("BG",
                        N<Godot.Timer>("GameTimer"),
                        N<MonthTimer>("Calendar", N<RichTextLabel>("Day"), N<RichTextLabel>("Month"), N<AnimationPlayer>("CalendarAni")),
                        N<MoneyChanger>("Money", N<RichTextLabel>("CurrentMoney"), N<RichTextLabel>("Expenses"), N<RichTextLabel>("MoneyNotification")),
                        N<TextureRect>("Reputation", N<ReputationChanger>("Reputation"), N<RichTextLabel>("ReputationNotification"))),
                    N<AnswerChecker>("AnswerChecker"),
                    Btn("OptionsButton", "Options"),
                    N<TextureRect>("Icon1"), N<TextureRect>("Icon2"),
                    N<AnimationPlayer>("AnimationPlayerTopUI"),
                    N<AnimationPlayer>("AnimationPlayerMoney"), N<AnimationPlayer>("AnimationPlayerExpenses"),
                    N<AnimationPlayer>("AnimationPlayerMnotification"), N<AnimationPlayer>("AnimationPlayerReputation"),
                    N<AnimationPlayer>("AnimationPlayerRnotification")),
                N<CanvasLayer>("CanvasLayer",
                    N<GameOptions>("GameOptions",
                        N<AnimationPlayer>("AnimationPlayer"),
                        Slider<TheMisinformant.MasterSlider>("MasterSlider"), Slider<TheMisinformant.MusicSlider>("MusicSlider"),
                        Slider<TheMisinformant.FxSlider>("FxSlider"),
                        Btn("Back"), Btn("MainMenu", "Main menu"),
                        Hidden(N<TextureRect>("WarningBox", Btn("Yes"), Btn("Cancel"))))),
                N<TextureRect>("Office"),
                N<EndingScreenManager>("EndingScreenManager",
                    N<TextureRect>("VictoryScreen"), N<TextureRect>("LossScreen"),
                    N<EndSceneButtons>("Control",
                        N<HBoxContainer>("ButtonContainer", Btn("ContinueButton", "Continue"), Btn("MainMenuButton", "Main menu")),
                        N<AnimationPlayer>("AnimationPlayerEndButtons"),
                        N<TextureRect>("WarningBox2", Btn("Yes"), Btn("Cancel")))),
                N<Control>("CompanyLetter", N<AnimationPlayer>("AnimationPlayer")),
                N<TTT>("TrashTalkTimes", N<RichTextLabel>("PaperText"), N<AnimationPlayer>("AnimationPlayer")),
                N<Sprite2D>("Trophy"));

            // Each scene field gets a PackedScene that runs a builder in this file, where Godot
            // would load a .tscn resource; the stamper field is different: it receives the
            // StampAni node that is already part of this tree.
            Export(root, ".", "tutorialScene", Scene(Tutorial));
            Export(root, ".", "newspaperScene", Scene(Newspaper));
            Export(root, ".", "monthlyReportScene", Scene(MonthlyReport));
            Export(root, ".", "stamperScene", root.GetNode("StampAni"));
            Export(root, ".", "trophy", root.GetNode("Trophy"));

            const string buttons = "GameSceneButtonsCanvas/GameSceneButtons";
            Export(root, buttons, "ButtonContainer", root.GetNode(buttons + "/ButtonContainer"));
            Export(root, buttons, "EditOptionsContainer", root.GetNode(buttons + "/EditOptionsContainer"));
            Pressed(root, buttons, ("ButtonContainer/Button", "OnAcceptPressed"), ("ButtonContainer/Button2", "OnEditPressed"),
                ("ButtonContainer/Button3", "OnRejectPressed"));

            Stamper(root, "StampAni", "stamps");

            Export(root, "TopUI", "_moneyChanger", root.GetNode("TopUI/BG/Money"));
            Export(root, "TopUI", "_reputationChanger", root.GetNode("TopUI/BG/Reputation/Reputation"));
            Export(root, "TopUI", "icons", new GodotObject[] { root.GetNode("TopUI/Icon1"), root.GetNode("TopUI/Icon2") });
            On(root, "TopUI/OptionsButton", "pressed", "TopUI", "optionsButtonPressed");

            const string options = "CanvasLayer/GameOptions";
            Pressed(root, options, ("Back", "OnBackPressed"), ("MainMenu", "OnMainMenuPressed"),
                ("WarningBox/Yes", "OnWarningYesPressed"), ("WarningBox/Cancel", "OnWarningCancelPressed"));

            const string end = "EndingScreenManager/Control";
            Export(root, "EndingScreenManager", "victoryScreen", root.GetNode("EndingScreenManager/VictoryScreen"));
            Export(root, "EndingScreenManager", "lossScreen", root.GetNode("EndingScreenManager/LossScreen"));
            Export(root, end, "victoryScreen", root.GetNode("EndingScreenManager/VictoryScreen"));
            Pressed(root, end, ("ButtonContainer/ContinueButton", "OnContinuePressed"),
                ("ButtonContainer/MainMenuButton", "OnMainMenuPressed"), ("WarningBox2/Yes", "OnWarningYesPressed"),
                ("WarningBox2/Cancel", "OnWarningCancelPressed"));

            Export(root, "TrashTalkTimes", "paperText", root.GetNode("TrashTalkTimes/PaperText"));
            return root;
        }

        private static Node Newspaper()
        {
            var root = N<NewspaperScene>("NewspaperScene", N<NewspaperReader>("NewspaperReader"), N<AnimationPlayer>("AnimationPlayer"));
            Export(root, ".", "_ani", root.GetNode("AnimationPlayer"));
            return root;
        }

        private static Node MonthlyReport()
        {
            var reader = N<MonthlyReportReader>("MonthlyReportReader");
            foreach (var label in new[] { "MonthYear", "AcceptedArticles", "FixedArticles", "RejectedArticles", "MonthlyAccuracy",
                "OverallAccuracy", "Savings", "Income", "Expenses", "Balance", "ReputationChange", "ReputationCurrent", "MonthlyReportStory" })
                reader.AddChild(N<RichTextLabel>(label));
            var root = N<MonthlyReportScene>("MonthlyReportScene", reader, N<AnimationPlayer>("AnimationPlayer"));
            Export(root, ".", "_ani", root.GetNode("AnimationPlayer"));
            return root;
        }

        private static Node Tutorial()
        {
            var root = N<TutorialManager>("TutorialManager",
                N<Control>("TutorialPanel", N<RichTextLabel>("TutorialText"), Btn("NextButton", "Next")));
            foreach (var (picture, field) in new[] { ("MoneyUi", "moneyUi"), ("RepUi", "repUi"), ("SettingsUi", "settingsUi"),
                ("CalendarUi", "calendarUi"), ("ButtonsIcon", "buttonsIcon") })
            {
                root.AddChild(N<Sprite2D>(picture));
                Export(root, ".", field, root.GetNode(picture));
            }
            On(root, "TutorialPanel/NextButton", "pressed", ".", "OnNextButtonPressed");
            return root;
        }
    }
}
