/*
 * Runs an in-game calendar that moves forward one day on each GameTimer timeout and shows the date
 * in a label. When a month runs out, the timer stops. Before December a continue button also
 * appears; pressing it moves to day 1 of the next month and restarts the timer. December stops the
 * calendar with no button.
 */
using Godot;

namespace Welnolio 
{
//my simple timer
    public partial class M_Game : Node
    {
        private int day = 1;
        private int month = 1;
        private bool timeStopped = false;
        private Timer gameTimer;
        private Label timeLabel;
        private Button continueButton;

        /// <summary>
        /// Indexed by month - 1; February always has 28 days.
        /// </summary>
        private readonly int[] daysInMonth = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
        private readonly string[] monthNames = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

        public override void _Ready()
        {
            gameTimer = GetNode<Timer>("GameTimer");
            timeLabel = GetNode<Label>("UI/TimeLabel");
            continueButton = GetNode<Button>("UI/ContinueButton");

            continueButton.Visible = false;

            gameTimer.Timeout += TimerTick;
            gameTimer.Start();

            UpdateTimeLabel();

            continueButton.Pressed += ContinuePressed;
        }


        private void TimerTick()
        {
            // Ignores ticks while the month is paused.
            if (!timeStopped)
            {
                day++;
                // Example: on January 31 a tick makes day 32, which is more than 31, so day goes
                // back to 31 and the label keeps showing the month's last day.
                if (day > daysInMonth[month - 1])
                {
                    day = day - 1;
                    if (month < 12)
                    {
                        timeStopped = true;
                        gameTimer.Stop();
                        continueButton.Visible = true;
                        GD.Print("End of the month reached!");
                    }
                    else if (month == 12)
                    {
                        timeStopped = true;
                        gameTimer.Stop();
                        GD.Print("End of the year reached!");
                    }
                }
                UpdateTimeLabel();
            }
        }


        private void ContinuePressed()
        {
            day = 1;
            // The button only appears when month < 12, so this path never moves month past 12.
            month++;
            timeStopped = false;
            continueButton.Visible = false;
            gameTimer.Start();
            UpdateTimeLabel();
        }

        private void UpdateTimeLabel()
        {
            // Keeps month - 1 inside monthNames before it is used as an index.
            if (month >= 1 && month <= 12)
            {
                string currentMonth = monthNames[month - 1];
                GD.Print("Current month: " + currentMonth);
                timeLabel.Text = $"Day {day}, Month {currentMonth}";
            }
        }

    }


}
