/*
 * Fills a two-page monthly report panel from the shared GameData node and switches between a
 * statistics page and a story page. _Ready caches the child labels, finds GameData at
 * /root/GameData and the Next and Back buttons under the sibling GameScene's button canvas, hooks
 * their Pressed events and hides both buttons. OnReportFirstCalled opens the statistics page; Next
 * swaps to the story page and Back returns to the statistics. Each switch toggles label visibility
 * so that only one of the two buttons shows at a time. Page text is rebuilt from GameData every
 * time a page is shown, and each value is also printed to the output log.
 */
using Godot;

namespace TheMisinformant
{
    public partial class MonthlyReportReader : Control
    {
        /// <summary>
        /// These labels are children of this control, found by name in _Ready; MonthYear shows on
        /// both pages, MonthlyReportStory only on the story page, and the rest only on the
        /// statistics page.
        /// </summary>
        private RichTextLabel MonthYear;
        private RichTextLabel AcceptedArticles;
        private RichTextLabel FixedArticles;
        private RichTextLabel RejectedArticles;
        private RichTextLabel MonthlyAccuracy;
        private RichTextLabel OverallAccuracy;
        private RichTextLabel Savings;
        private RichTextLabel Income;
        private RichTextLabel Expenses;
        private RichTextLabel Balance;
        private RichTextLabel ReputationChange;
        private RichTextLabel ReputationCurrent;
        private RichTextLabel MonthlyReportStory;
        /// <summary>
        /// Full month names in calendar order, with January at index 0.
        /// </summary>
        private readonly string[] monthNamesLong  =
        {
            "January",
            "February",
            "March",
            "April",
            "May",
            "June",
            "July",
            "August",
            "September",
            "October",
            "November",
            "December"
        };

        private GameData gameData;
        private Button nextButton;
        private Button backButton;

        public override void _Ready()
        {
            MonthYear = GetNode<RichTextLabel>("MonthYear");
            AcceptedArticles = GetNode<RichTextLabel>("AcceptedArticles");
            FixedArticles = GetNode<RichTextLabel>("FixedArticles");
            RejectedArticles = GetNode<RichTextLabel>("RejectedArticles");
            MonthlyAccuracy = GetNode<RichTextLabel>("MonthlyAccuracy");
            OverallAccuracy = GetNode<RichTextLabel>("OverallAccuracy");
            Savings = GetNode<RichTextLabel>("Savings");
            Income = GetNode<RichTextLabel>("Income");
            Expenses = GetNode<RichTextLabel>("Expenses");
            Balance = GetNode<RichTextLabel>("Balance");
            ReputationChange = GetNode<RichTextLabel>("ReputationChange");
            ReputationCurrent = GetNode<RichTextLabel>("ReputationCurrent");
            MonthlyReportStory = GetNode<RichTextLabel>("MonthlyReportStory");
            gameData = GetNode<GameData>("/root/GameData");
            // The path climbs to the grandparent and then descends into GameScene, so this control
            // must sit exactly two levels below the node that owns GameScene or GetNode fails
            // here.
            nextButton = GetParent().GetParent().GetNode<Button>("GameScene/GameSceneButtonsCanvas/GameSceneButtons/ReportButtonContainer/Next");
            backButton = GetParent().GetParent().GetNode<Button>("GameScene/GameSceneButtonsCanvas/GameSceneButtons/ReportButtonContainer/Back");

            nextButton.Pressed += OnNextPressed;
            // Both buttons stay hidden until OnReportFirstCalled shows Next.
            nextButton.Visible = false;
            backButton.Pressed += OnBackPressed;
            backButton.Visible = false;
       }
    
        public void ShowMonthlyReport()
        {
            // monthNow is treated as one-based, so it must be 1 to 12: 3 gives "March", while 0 or
            // 13 throws IndexOutOfRangeException.
            string monthCurrentName = monthNamesLong[gameData.monthNow - 1];
            // The [b] and [u] tags in these strings are BBCode and render as formatting only when
            // the label has BBCode enabled.
            MonthYear.Text = $"[b]Monthly report:[/b] {monthCurrentName}, Year {gameData.yearNow}";
        
            AcceptedArticles.Text = $"Accepted articles: {gameData.acceptedArticlesThisMonth}, correctly {gameData.acceptedCorrectly}";
            GD.Print($"Accepted articles value: {gameData.acceptedArticlesThisMonth}, correctly {gameData.acceptedCorrectly}");

            FixedArticles.Text = $"Fixed articles: {gameData.fixedArticlesThisMonth}, correctly {gameData.fixedCorrectly}";
            GD.Print($"Fixed articles value: {gameData.fixedArticlesThisMonth}, correctly {gameData.fixedCorrectly}");

            RejectedArticles.Text = $"[u]Rejected articles: {gameData.rejectedArticlesThisMonth}, correctly {gameData.rejectedCorrectly}[/u]";
            GD.Print($"Rejected articles value: {gameData.rejectedArticlesThisMonth}, correctly {gameData.rejectedCorrectly}");

            MonthlyAccuracy.Text = $"Month accuracy: {gameData.monthlyAccuracy}%";
            GD.Print($"Month accuracy: {gameData.monthlyAccuracy}%");

            OverallAccuracy.Text = $"Overall accuracy: {gameData.overallAccuracy}%";
            GD.Print($"Overall accuracy: {gameData.overallAccuracy}%");

            Savings.Text = $"Last month savings: ${gameData.savings}";
            GD.Print($"Savings money value: ${gameData.savings}");

            Income.Text = $"Month Income: ${gameData.income}";
            GD.Print($"Income money value: ${gameData.income}");

            Expenses.Text = $"[u]Month Expenses: ${gameData.expenses}[/u]";
            GD.Print($"Expenses money value: ${gameData.expenses}");

            Balance.Text = $"Current balance: ${gameData.currentMoneyAmount}";
            GD.Print($"Balance money value: ${gameData.currentMoneyAmount}");
            // This writes to GameData each time the statistics page is built, including after
            // Back, so balance always holds the balance from the latest showing.
            gameData.balance = gameData.currentMoneyAmount;

            // Only a positive change needs an added sign, because a negative number already
            // formats with its minus: 5 shows "+5%", -3 shows "-3%" and 0 shows "0%". The zero and
            // negative branches produce the same text.
            if (gameData.reputationChange == 0)
            {
                ReputationChange.Text = $"Reputation change: {gameData.reputationChange}%";
                GD.Print($"Reputation change value: {gameData.reputationChange}%");
            }
            
            else if (gameData.reputationChange > 0)
            {
                ReputationChange.Text = $"Reputation change: +{gameData.reputationChange}%";
                GD.Print($"Reputation change value: +{gameData.reputationChange}%");
            }
            
            else if (gameData.reputationChange < 0)
            {
                ReputationChange.Text = $"Reputation change: {gameData.reputationChange}%";
                GD.Print($"Reputation change value: {gameData.reputationChange}%");
            }

            ReputationCurrent.Text = $"Current reputation: {gameData.currentReputation}%";
            GD.Print($"Reputation current value: {gameData.currentReputation}%");
        }

        public void ShowMonthlyStory()
        {
            // The first flavour line sits directly under the header, and the next two are set off
            // as separate paragraphs by blank lines.
            MonthlyReportStory.Text = $"{gameData.flavourH}\n{gameData.flavour1}\n\n{gameData.flavour2}\n\n{gameData.flavour3}";
            GD.Print($"Month story text: {gameData.flavourH}, {gameData.flavour1}, {gameData.flavour2}, {gameData.flavour3}");
        }

        /// <summary>
        /// Shows the story page: the statistics rows are hidden while MonthYear stays as the
        /// heading, and Back replaces Next.
        /// </summary>
        public void OnNextPressed()
        {
            AudioController.Instance.PlayButton();

            // Vibrates for one millisecond at full amplitude on handheld devices.
            Input.VibrateHandheld(1, 1);

            MonthYear.Visible = true;
            AcceptedArticles.Visible = false;
            FixedArticles.Visible = false;
            RejectedArticles.Visible = false;
            MonthlyAccuracy.Visible = false;
            OverallAccuracy.Visible = false;
            Savings.Visible = false;
            Income.Visible = false;
            Expenses.Visible = false;
            Balance.Visible = false;
            ReputationChange.Visible = false;
            ReputationCurrent.Visible = false;
            MonthlyReportStory.Visible = true;
            nextButton.Visible = false;
            backButton.Visible = true;
            ShowMonthlyStory();
        }

        public void OnBackPressed()
        {
            AudioController.Instance.PlayButton();

            Input.VibrateHandheld(1, 1);

            MonthYear.Visible = true;
            AcceptedArticles.Visible = true;
            FixedArticles.Visible = true;
            RejectedArticles.Visible = true;
            MonthlyAccuracy.Visible = true;
            OverallAccuracy.Visible = true;
            Savings.Visible = true;
            Income.Visible = true;
            Expenses.Visible = true;
            Balance.Visible = true;
            ReputationChange.Visible = true;
            ReputationCurrent.Visible = true;
            MonthlyReportStory.Visible = false;
            nextButton.Visible = true;
            backButton.Visible = false;
            // Calling ShowMonthlyReport again refreshes the statistics from current GameData
            // instead of reusing earlier text.
            ShowMonthlyReport();
        }

        /// <summary>
        /// Sets the same layout as OnBackPressed, but with no button sound or vibration; it must
        /// run after _Ready, because the fields are still null before then.
        /// </summary>
        public void OnReportFirstCalled()
        {
            MonthYear.Visible = true;
            AcceptedArticles.Visible = true;
            FixedArticles.Visible = true;
            RejectedArticles.Visible = true;
            MonthlyAccuracy.Visible = true;
            OverallAccuracy.Visible = true;
            Savings.Visible = true;
            Income.Visible = true;
            Expenses.Visible = true;
            Balance.Visible = true;
            ReputationChange.Visible = true;
            ReputationCurrent.Visible = true;
            MonthlyReportStory.Visible = false;
            nextButton.Visible = true;
            backButton.Visible = false;
            ShowMonthlyReport();
        }

    }
}
