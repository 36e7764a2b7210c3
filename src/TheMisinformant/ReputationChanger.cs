using Godot;

namespace TheMisinformant
{
    public partial class ReputationChanger : RichTextLabel
    {
        private GameData gameData;
        private EndingScreenManager endingScreenManager;
        private RichTextLabel notificationReputation;

        private AnimationPlayer aniRep;
        private AnimationPlayer aniRnotification;
        public override void _Ready()
        {
            gameData = GetNode<GameData>("/root/GameData");
            // Node paths here depend on the scene tree: the label sits four levels below the node
            // holding EndingScreenManager and three below both animation players.
            endingScreenManager = GetParent().GetParent().GetParent().GetParent().GetNode<EndingScreenManager>("EndingScreenManager");

            aniRep = GetParent().GetParent().GetParent().GetNode<AnimationPlayer>("AnimationPlayerReputation");
            if (aniRep == null)
            {
                GD.PrintErr("AnimationPlayerReputation not found! Check node path.");
            }

            aniRnotification = GetParent().GetParent().GetParent().GetNode<AnimationPlayer>("AnimationPlayerRnotification");
            if (aniRnotification == null)
            {
                GD.PrintErr("AnimationPlayerRnotification not found! Check node path.");
            }

            Text = $"[center]{gameData.currentReputation}%[/center]";
            GD.Print($"Current reputation: {gameData.currentReputation} %");

            notificationReputation = GetParent().GetNode<RichTextLabel>("ReputationNotification");

            GD.Print("ReputationChanger is ready.");


        }


        /// <summary>
        /// Positive values raise reputation, zero or negative values lower it; the result is
        /// clamped to 0..100 and reputationChange only accumulates the part actually applied.
        /// </summary>
        public void ChangeReputation(int reputationChange)
        {
            if (reputationChange > 0)
            {
                int increaseReputation = gameData.currentReputation + reputationChange;

                // Clamp at 100. Example: at 90 with +25, increaseReputation is 115, so only 25 -
                // 15 = 10 is added to reputationChange and shown as +10%.
                if (increaseReputation >= 100)
                {
                    GD.Print("Attempting to increase reputation...");
                    GD.Print("Incoming change to increase reputation..." + reputationChange + "%");
                    gameData.currentReputation = 100;
                    GD.Print("Reputation after increase: " + gameData.currentReputation + "%");
                    // Same applied amount as the notification below, so the running total matches
                    // what the player saw.
                    gameData.reputationChange += (reputationChange - (increaseReputation - 100));
                    UpdateReputationText();
                    aniRep.Play("Rep_Increase");
                    GD.Print($"Updating ReputationNotification Text to: +{reputationChange - (increaseReputation - 100)}%");
                    notificationReputation.Text = $"[center][color=#1A7A3E]+{reputationChange - (increaseReputation - 100)}%[/color][/center]";
                    aniRnotification.Play("Rnotification");
                }
                else
                {
                    GD.Print("Attempting to increase reputation...");
                    GD.Print("Incoming change to increase reputation..." + reputationChange + "%");
                    gameData.currentReputation = increaseReputation;
                    GD.Print("Reputation after increase: " + gameData.currentReputation + "%");
                    gameData.reputationChange += reputationChange;
                    UpdateReputationText();
                    aniRep.Play("Rep_Increase");
                    GD.Print($"Updating ReputationNotification Text to: +{reputationChange}%");
                    notificationReputation.Text = $"[center][color=#1A7A3E]+{reputationChange}%[/color][/center]";
                    aniRnotification.Play("Rnotification");
                }
            }
            else if (reputationChange <= 0)
            {
                int decreaseReputation = gameData.currentReputation + reputationChange;

                // Clamp at 0. Example: at 10 with -25, decreaseReputation is -15, so the applied
                // change is -25 - (-15) = -10.
                if (decreaseReputation <= 0)
                {
                    GD.Print("Attempting to decrease reputation...");
                    GD.Print("Incoming change to decrease reputation..." + reputationChange + "%");
                    gameData.currentReputation = 0;
                    GD.Print("Reputation after Decrease: " + gameData.currentReputation + "%");
                    gameData.reputationChange += (reputationChange - decreaseReputation);
                    UpdateReputationText();
                    aniRep.Play("Rep_Decrease");
                    GD.Print($"Updating ReputationNotification Text to: {reputationChange - decreaseReputation}%");
                    // The value is already negative, so no sign is prefixed, unlike the "+" used
                    // for increases.
                    notificationReputation.Text = $"[center][color=#B4202A]{reputationChange - decreaseReputation}%[/color][/center]";
                    aniRnotification.Play("Rnotification");
                }
                else
                {
                    GD.Print("Attempting to decrease reputation...");
                    GD.Print("Incoming change to decrease reputation..." + reputationChange + "%");
                    gameData.currentReputation = decreaseReputation;
                    GD.Print("Reputation after decrease: " + gameData.currentReputation + "%");
                    gameData.reputationChange += reputationChange;
                    UpdateReputationText();
                    aniRep.Play("Rep_Decrease");
                    GD.Print($"Updating ReputationNotification Text to: {reputationChange}%");
                    notificationReputation.Text = $"[center][color=#B4202A]{reputationChange}%[/color][/center]";
                    aniRnotification.Play("Rnotification");
                }
            }
        }


        /// <summary>
        /// Fixed 15-point loss that floors at 0; at 15 or below the whole remaining reputation is
        /// subtracted from reputationChange, e.g. 12 records -12.
        /// </summary>
        public void DecreaseReputation()
        {
            if (gameData.currentReputation <= 15)
            {
                gameData.reputationChange -= gameData.currentReputation;
                gameData.currentReputation = 0;
                GD.Print("Decreasing reputation to 0 since reputation was 15 or lower");
                UpdateReputationText();
                GD.Print($"Current reputation: {gameData.currentReputation} %");

                aniRep.Play("Rep_Decrease");
            }
            else if (gameData.currentReputation > 15)
            {
                gameData.currentReputation -= 15;
                GD.Print("Decreasing reputation");
                UpdateReputationText();
                GD.Print($"Current reputation: {gameData.currentReputation} %");

                aniRep.Play("Rep_Decrease");
                gameData.reputationChange -= 15;
            }
        }

        /// <summary>
        /// 5-point loss that floors at 0, so below 5 only the remaining reputation is subtracted,
        /// e.g. 3 records -3.
        /// </summary>
        public void DecreaseReputationLittle()
        {
            int decrease = Mathf.Min(5, gameData.currentReputation);
            gameData.currentReputation -= decrease;
            GD.Print("Decreasing reputation");
            UpdateReputationText();
            GD.Print($"Current reputation: {gameData.currentReputation} %");

            aniRep.Play("Rep_Decrease");
            gameData.reputationChange -= decrease;

        }
        /// <summary>
        /// Shows the current value from GameData, so it must run after currentReputation is
        /// updated.
        /// </summary>
        public void UpdateReputationText()
        {
            GD.Print("Updating Reputation Text to: " + gameData.currentReputation + " %");
            Text = $"[center]{gameData.currentReputation}%[/center]";

        }
    }
}
