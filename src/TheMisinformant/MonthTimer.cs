using Godot;

namespace TheMisinformant
{
    public partial class MonthTimer : TextureRect
    {
        private int day = 1; // Tracks current day in the month
        private int month = 1; // Tracks current month
        private Timer gameTimer; // Timer to track the month
        private RichTextLabel dayLabel; // Label for displaying the day
        private RichTextLabel monthLabel; // Label for displaying the month
        private bool timeStopped = false; // Flag to stop time when needed
        private Button continueButton; // Button to proceed after missing money
        private AnimationPlayer continueButtonAni;
        private AnimationPlayer reportButtonsAni;
        private AnimationPlayer calendarAni;
        private AnimationPlayer topUIAni;
        private AnimationPlayer gameOptionsAni;
        private GameOptions gameOptions;
        private string highScoreText = "";
        private bool hasYearPassed = false;
        [Export] public float monthLengthSeconds = 80f; // Time in seconds each month lasts
        [Export] public PackedScene monthlyReportScene;

        private GameScene gameScene;
        private GameData gameData;
        private MoneyChanger moneyChanger;
        private EndingScreenManager endingScreenManager;

        // Number of days in each month
        private readonly int[] daysInMonth = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        private readonly string[] monthNames = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        public override void _Ready()
        {
            // Connecting nodes
            gameTimer = GetParent().GetNode<Timer>("GameTimer");
            dayLabel = GetNode<RichTextLabel>("Day");
            monthLabel = GetNode<RichTextLabel>("Month");
            continueButton = GetNode<Button>("../../../GameSceneButtonsCanvas/GameSceneButtons/ContinueButton");
            continueButtonAni = GetNode<AnimationPlayer>("../../../GameSceneButtonsCanvas/GameSceneButtons/AnimationPlayerContinueButton");
            calendarAni = GetNode<AnimationPlayer>("CalendarAni");
            topUIAni = GetParent().GetParent().GetNode<AnimationPlayer>("AnimationPlayerTopUI");
            gameOptionsAni = GetParent().GetParent().GetParent().GetNode<AnimationPlayer>("CanvasLayer/GameOptions/AnimationPlayer");
            gameOptions = GetParent().GetParent().GetParent().GetNode<GameOptions>("CanvasLayer/GameOptions");
            reportButtonsAni = GetNode<AnimationPlayer>("../../../GameSceneButtonsCanvas/GameSceneButtons/AnimationPlayerReportButtons");
            endingScreenManager = GetParent().GetParent().GetParent().GetNode<EndingScreenManager>("EndingScreenManager");
            gameData = GetNode<GameData>("/root/GameData");
            gameScene = GetNode<GameScene>("/root/GameScene");



            // Default setup
            continueButton.Visible = false;
            continueButton.Pressed += ContinuePressed;


            moneyChanger = GetParent().GetNodeOrNull<MoneyChanger>("Money");
            GD.Print($"moneyChanger {moneyChanger}");
            if (moneyChanger == null)
            {
                GD.PrintErr("Error: moneyChanger is NULL! In MonthTimer _Ready. Check node path.");
            }
            else
            {
                GD.Print("moneyChanger assigned successfully: " + moneyChanger.Name);
            }

            // Checking that the connections are successful
            GD.Print("MonthTimer is ready.");

            // Connecting signals to monthly report and ending screen transition
            gameScene.NewspaperDownCompleteReport += OnNewspaperDownCompleteReport;
            gameScene.NewspaperDownCompleteLoss += OnNewspaperDownCompleteLoss;
            gameScene.NewspaperDownCompleteVictory += OnNewspaperDownCompleteVictory;

            // Connects the timer only once to make sure there is no double timer
            gameTimer.Timeout += TimerTick;
            GD.Print("Timer signal connected.");
        }

        // Starts the month countdown
        public void StartMonthTimer()
        {
            // WaitTime must be set before Start, because Start(-1) uses the current WaitTime.
            SetupTimerForCurrentMonth();

            // Starts the timer
            gameTimer.Start(-1);
            UpdateTimeLabel();
        }

        // Sets the duration of a single day for the current month
        private void SetupTimerForCurrentMonth()
        {
            // Index is month minus one, so month must stay in 1..12 here. Each month lasts
            // monthLengthSeconds no matter how many days it has, so shorter months get longer
            // days: 80 s / 31 days is about 2.58 s per day, and 80 s / 28 days is about 2.86 s.
            int daysThisMonth = daysInMonth[month - 1];
            float dayLength = monthLengthSeconds / daysThisMonth;
            gameTimer.WaitTime = dayLength;

            GD.Print($"[SetupTimer] Month: {month}, Days: {daysThisMonth}, Day Length (s): {dayLength}");
        }


        // Runs every time a day passes in the game
        private void TimerTick()
        {
            // Ticks that arrive while the month-end screen is up are ignored, so the day cannot
            // move past the month's end.
            if (!timeStopped)
            {
                day++;
                // On the tick that passes the month's end, day is one past the last day, so
                // daysLeft is -1. In a 30-day month, day 26 gives 4 left, which is the first
                // warning tick.
                int daysLeft = daysInMonth[month - 1] - day;

                // Handle Macro Waring Animation if 5 days left
                if (daysLeft < 5 && !calendarAni.IsPlaying())
                {
                    calendarAni.Play("time_warning");
                }

                // Timer SFX at 4 days left
                if (daysLeft < 5 && daysLeft != -1)
                {
                    AudioController.Instance.PlayFX("Timer");
                }

                // The month ends one tick after its last day is shown, so the last day gets a full
                // day length on screen.
                if (day > daysInMonth[month - 1])
                {
                    calendarAni.Play("RESET");

                    // This steps back so the label keeps showing the month's last day, such as 31,
                    // instead of 32.
                    day--;
                    // Expenses come off before the monthly and overall math, so the report and the
                    // loss check both see the money left after expenses.
                    gameData.currentMoneyAmount -= gameData.expenses;
                    gameData.monthlyMath();
                    gameData.overallMath();
                    gameData.flavourRandom();

                    // Month 6 is the ending month. Every other month either shows the report or
                    // ends in a loss.
                    if (month != 6)
                    {
                        // Stop the timer so the game doesn't continue until the player presses "Continue"
                        timeStopped = true;
                        gameTimer.Stop();
                        GD.Print("End of the month reached!");

                        // Check if money extended into negatives fot lose
                        if (gameData.currentMoneyAmount <= 0 || gameData.currentReputation <= 0)
                        {
                            // If money and reputation both reach zero, money is given as the loss
                            // reason because it is checked first.
                            if (gameData.currentMoneyAmount <= 0)
                            {
                                endingScreenManager.lossReason = "money";
                            }
                            else if (gameData.currentReputation <= 0)
                            {
                                endingScreenManager.lossReason = "reputation";
                            }

                            // This flag has to be set before NewspaperDown. It decides which
                            // NewspaperDownComplete signal follows, and so which handler below
                            // runs.
                            gameScene.isEndingLossActive = true;
                            GD.Print("Calling NewspaperDown and waiting it to finish. (->Lost)");


                            gameScene.NewspaperDown();


                            // Hides the top UI and closes the options panel so neither sits over
                            // the ending screen.
                            topUIAni.Play("topUI");

                            if (gameOptions.gameOptionsIsUp)
                            {
                                gameOptionsAni.Play("Options_Down");
                            }
                        }
                        else
                        {
                            gameScene.isMonthlyReportActive = true;
                            GD.Print("Calling NewspaperDown and waiting it to finish. (->Report)");
                            gameScene.NewspaperDown();
                        }
                    }
                    // LAST MONTH IS 6TH MONTH STILL CALCULATION IF VICTORY... OR LOSS
                    else if (month == 6)
                    {
                        //DAY 30
                        // Stop the timer so the game doesn't continue until the player presses "Continue"
                        timeStopped = true;
                        gameTimer.Stop();
                        GD.Print("End of month 6 reached!");

                        // Check if money extended into negatives fot lose
                        if (gameData.currentMoneyAmount <= 0 || gameData.currentReputation <= 0)
                        {
                            if (gameData.currentMoneyAmount <= 0)
                            {
                                endingScreenManager.lossReason = "money";
                            }
                            else if (gameData.currentReputation <= 0)
                            {
                                endingScreenManager.lossReason = "reputation";
                            }
                            gameScene.isEndingLossActive = true;

                            GD.Print("Calling NewspaperDown and waiting it to finish. (->Lost month 6)");
                            gameScene.NewspaperDown();
                            topUIAni.Play("topUI");
                            if (gameOptions.gameOptionsIsUp)
                            {
                                gameOptionsAni.Play("Options_Down");
                            }
                        }
                        else
                        {
                            // Victory is only possible on the first pass through month 6. After
                            // the year has wrapped, month 6 shows a normal report.
                            if (!hasYearPassed) //YEAR END VICTORY
                            {
                                gameScene.isEndingVictoryActive = true;
                                topUIAni.Play("topUI");
                                if (gameOptions.gameOptionsIsUp)
                                {
                                    gameOptionsAni.Play("Options_Down");
                                }
                            }
                            else
                            {
                                gameScene.isMonthlyReportActive = true;
                            }
                            GD.Print("Calling NewspaperDown and waiting it to finish. (->Victory)");

                            gameScene.NewspaperDown();
                        }
                    }
                }

                UpdateTimeLabel();
            }
        }

        /// <summary>
        /// Runs after the newspaper animation finishes, so the report appears only once the screen
        /// is clear.
        /// </summary>
        private void OnNewspaperDownCompleteReport()
        {
            GD.Print("Month end. Calling monthly report.");
            gameScene.SpawnMonthlyReport();
        }

        private void OnNewspaperDownCompleteLoss()
        {
            GD.Print("Not enough money, game lost!");
            endingScreenManager.Loss();
        }

        private void OnNewspaperDownCompleteVictory()
        {
            GD.Print("Game won!");
            endingScreenManager.Victory();
        }

        // Called when the player presses the continue button
        private void ContinuePressed()
        {
            AudioController.Instance.PlayButton();

            GD.Print("Calling MonthlyReportDown...");
            gameScene.MonthlyReportDown();


            // Reset day to start of new month
            day = 1;

            // Move to next month
            if (month == 12)
            {
                // December wraps to January of the next year. After that, month 6 no longer gives
                // victory.
                month = 1;
                gameData.monthNow = 1;
                gameData.yearNow++;
                hasYearPassed = true;
            }
            else
            {
                month++;
                gameData.monthNow++;
            }

            // Update the label with the new month and day
            UpdateTimeLabel();

            // Resume the time
            timeStopped = false;
            continueButtonAni.Play("fade_out");
            reportButtonsAni.Play("fade_out");

            SetupTimerForCurrentMonth();

            // Start the timer again for the new month
            gameTimer.Start(-1);

            // Reset values for next month

            gameData.acceptedArticlesThisMonth = 0;
            gameData.acceptedCorrectly = 0;
            gameData.fixedArticlesThisMonth = 0;
            gameData.fixedCorrectly = 0;
            gameData.rejectedArticlesThisMonth = 0;
            gameData.rejectedCorrectly = 0;
            gameData.monthlyTotal = 0;
            gameData.monthlyTotalCorrect = 0;
            gameData.monthlyAccuracy = 0;
            // Savings must take the balance before balance is cleared further down, or the month's
            // balance would be lost.
            gameData.savings = gameData.balance;
            gameData.income = 0;
            // From year 2 on, expenses rise by 10000 each month instead of 5000. For example,
            // 20000 becomes 30000 rather than 25000.
            if (gameData.yearNow >= 2)
            {
                gameData.expenses += 5000;
            }
            gameData.expenses += 5000;
            // The money display is refreshed after the expense increase so it shows the new
            // amount.
            moneyChanger.UpdateExpenses();
            moneyChanger.UpdateMoneyText();


            gameData.balance = 0;
            gameData.reputationChange = 0;
            gameData.flavour1 = "";
            gameData.flavour2 = "";
            gameData.flavour3 = "";
        }

        /// <summary>
        /// Called after the victory screen so play continues past month 6. It reverses the top UI
        /// animation that was played when the ending was shown.
        /// </summary>
        public void ContinueAfterVictory()
        {
            topUIAni.PlayBackwards("topUI");

            // Reset day to start of new month
            day = 1;


            // Move to next month

            month++;
            gameData.monthNow++;

            // Update the label with the new month and day
            UpdateTimeLabel();

            // Resume the time
            timeStopped = false;

            // This sets the day length for the new month. The timer stays stopped here until
            // something starts it again.
            SetupTimerForCurrentMonth();

            // Reset values for next month

            gameData.acceptedArticlesThisMonth = 0;
            gameData.acceptedCorrectly = 0;
            gameData.fixedArticlesThisMonth = 0;
            gameData.fixedCorrectly = 0;
            gameData.rejectedArticlesThisMonth = 0;
            gameData.rejectedCorrectly = 0;
            gameData.monthlyTotal = 0;
            gameData.monthlyTotalCorrect = 0;
            gameData.monthlyAccuracy = 0;
            gameData.savings = gameData.balance;
            gameData.income = 0;
            // Expenses always rise by 5000 here. The year-2 extra only applies in ContinuePressed.
            gameData.expenses += 5000;
            moneyChanger.UpdateExpenses();
            moneyChanger.UpdateMoneyText();


            gameData.balance = 0;
            gameData.reputationChange = 0;
            gameData.flavour1 = "";
            gameData.flavour2 = "";
            gameData.flavour3 = "";
        }

        private void UpdateTimeLabel()
        {
            // Out-of-range months log an error and leave the labels unchanged, instead of indexing
            // past monthNames.
            if (month >= 1 && month <= 12)
            {
                string monthText = monthNames[month - 1];
                // The text is wrapped in BBCode center tags because these are RichTextLabels.
                monthLabel.Text = "[center]" + monthText + "[/center]";

                dayLabel.Text = $"[center]{day}[/center]";
            }
            else
            {
                GD.PrintErr("Invalid month value!");
            }
        }

        public void StopTimer()
        {
            gameTimer.Stop();
        }
        public int GetMonth()
        {
            return month; //(IF NEEDED IN OTHER SCRIPT MonthTimer.GetMonth())
        }
        public string GetHighScoreText()
        {
            return highScoreText;
        }
    }
}
