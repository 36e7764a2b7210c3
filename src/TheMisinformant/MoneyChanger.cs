/*
 * Keeps the on-screen money and expenses labels in step with the shared GameData node and animates
 * each change. _Ready finds GameData at /root/GameData, three AnimationPlayers on the grandparent
 * node and three labels among this node's children, then fills the labels from GameData.
 * ChangeMoney adds a signed amount to currentMoneyAmount and to income and refreshes the money
 * label. That refresh recolours the expenses label, and ChangeMoney then shows a green or red
 * notification. CalculateMoney works out a per-post payout from reputation and changes no state.
 */
using Godot;
using TheMisinformant;

namespace TheMisinformant
{
    public partial class MoneyChanger : TextureRect
    {
    /*
    Money changes should appear in this order:
    1. [MoneyChanger] Increase or decrease
    2. [Feed] Post metrics updates
    3. [News_Script] Notification pops up
    4. [MoneyChanger] Popup goes outward and changes from red <--> green and back
    */
        private GameData gameData;
        private RichTextLabel currentMoney;
        private RichTextLabel expensesMoney;
        private RichTextLabel notificationMoney;
        private AnimationPlayer aniMoney;
        private AnimationPlayer aniExpenses;
        private AnimationPlayer aniMnotification;
        /// <summary>
        /// Tracks the colour last applied to the expenses label. It starts as red, so the first
        /// UpdateExpenses call with money above expenses plays the Green animation.
        /// </summary>
        private bool isRed = true;
        
        public override void _Ready()
        {
            gameData = GetNode<GameData>("/root/GameData");
            if (gameData == null)
                GD.PrintErr("GameData not found! Check node path.");
            
            // The animation players are siblings of this node's parent, so this node must sit
            // exactly two levels below the node that owns them.
            var parent = GetParent().GetParent();
            aniMoney = parent.GetNode<AnimationPlayer>("AnimationPlayerMoney");
            if (aniMoney == null)
                GD.PrintErr("AnimationPlayerMoney not found! Check node path.");
            aniExpenses = parent.GetNode<AnimationPlayer>("AnimationPlayerExpenses");
            if (aniExpenses == null)
                GD.PrintErr("AnimationPlayerExpenses not found! Check node path.");
            aniMnotification = parent.GetNode<AnimationPlayer>("AnimationPlayerMnotification");
            if (aniMnotification == null)
                GD.PrintErr("AnimationPlayerMnotification not found! Check node path.");

            currentMoney = GetNode<RichTextLabel>("CurrentMoney");
            currentMoney.Text = $"[center]${gameData.currentMoneyAmount}[/center]";
            GD.Print($"Current money: ${gameData.currentMoneyAmount}");
            
            expensesMoney = GetNode<RichTextLabel>("Expenses");
            // The expenses text is set here without a colour tag. Its colour first appears on the
            // first UpdateExpenses call.
            expensesMoney.Text = $"[center]${gameData.expenses}[/center]";
            GD.Print($"Current expenses: ${gameData.expenses}");
            
            notificationMoney = GetNode<RichTextLabel>("MoneyNotification");
            
            
            GD.Print("MoneyChanger is ready.");
        }

        public float CalculateMoney()
        {
            // Zero reputation pays nothing. Any other value scales the 6000 base by 1 +
            // reputation/200.
            if (gameData.currentReputation == 0)
            {
                return 0;
            }

            // The float cast keeps the division from truncating: reputation 50 gives 50/100/2+1 =
            // 1.25, or 7500 per post, and reputation -40 gives 0.8, or 4800.
            var adjustementFactor = (float)gameData.currentReputation / 100 / 2 + 1;
            var moneyPerPost = adjustementFactor * 6000;
            return moneyPerPost;
        }

        public void ChangeMoney(int moneyChange)
        {
            // Only positive amounts take the green path. Zero and negative amounts take the red
            // path, so a change of 0 still plays Money_Decrease and shows "$0".
            if (moneyChange > 0)
            {
                GD.Print("Attempting to increase money...");
                GD.Print("Incoming change to increase money... $" + moneyChange);
                gameData.currentMoneyAmount += moneyChange;
                GD.Print("Money after increase: $" + gameData.currentMoneyAmount);
                // Income takes the same signed amount, so it nets gains against losses rather than
                // counting only earnings.
                gameData.income += moneyChange;
                UpdateMoneyText();
                aniMoney.Play("Money_Increase");
                GD.Print($"Updating MoneyNotification Text to: $+{moneyChange}");
                notificationMoney.Text = $"[center][color=#1A7A3E]$+{moneyChange}[/color][/center]";
                aniMnotification.Play("Mnotification");
            }
            else if (!(moneyChange > 0))
            {
                GD.Print("Attempting to decrease money...");
                GD.Print("Incoming change to decrease money... $" + moneyChange);
                gameData.currentMoneyAmount += moneyChange;
                GD.Print("Money after decrease: $" + gameData.currentMoneyAmount);
                gameData.income += moneyChange;
                UpdateMoneyText();
                aniMoney.Play("Money_Decrease");
                GD.Print($"Updating MoneyNotification Text to: ${moneyChange}");
                // A negative amount already carries its minus sign, so -300 shows as "$-300". Only
                // the positive path adds a "+".
                notificationMoney.Text = $"[center][color=#B4202A]${moneyChange}[/color][/center]";
                aniMnotification.Play("Mnotification");
            }
            
        }

        /// <summary>
        /// Every money refresh also re-checks the expenses colour, because that colour depends on
        /// currentMoneyAmount.
        /// </summary>
        public void UpdateMoneyText()
        {
            GD.Print($"Updating Money Text to: ${gameData.currentMoneyAmount}");
            currentMoney.Text = $"[center]${gameData.currentMoneyAmount}[/center]";
            
            UpdateExpenses(); // Ensure expenses update!
        }
        
        public void UpdateExpenses()
        {
           
            // Money must be strictly above expenses to count as green, so equal amounts stay red.
            // The four branches cover every pairing of isGreen and isRed. Only the two colour
            // crossings play an animation; the other two just rewrite the text in the current
            // colour, which also shows any new expenses value.
            bool isGreen = gameData.currentMoneyAmount > gameData.expenses;
            
            if (isGreen && isRed == true) // Color change (RED → GREEN)
            {
                aniExpenses.Play("Green");
                GD.Print($"Updating expenses Text to: ${gameData.expenses} (Red → Green)");
                expensesMoney.Text = $"[center][color=#1A7A3E]${gameData.expenses}[/color][/center]"; // Change to green
                isRed = false; // Track that it's now green
            }
            else if (!isGreen && isRed == false) // Color change (GREEN → RED)
            {
                aniExpenses.Play("Red");
                GD.Print($"Updating expenses Text to: ${gameData.expenses} (Green → Red)");
                expensesMoney.Text = $"[center][color=#B4202A]${gameData.expenses}[/color][/center]"; // Change to red
                isRed = true; // Track that it's now red
            }
            else if (!isGreen && isRed == true) //Keep color (still RED)
            {
                GD.Print($"Updating expenses Text (Still Red): ${gameData.expenses}");
                expensesMoney.Text = $"[center][color=#B4202A]${gameData.expenses}[/color][/center]"; // Update text but keep red
            } 
            else if (isGreen && isRed == false) //Keep color (still GREEN)
            {
                GD.Print($"Updating expenses Text (Still Green): ${gameData.expenses}");
                expensesMoney.Text = $"[center][color=#1A7A3E]${gameData.expenses}[/color][/center]"; // Update text but keep green
            }
        }
    }
}
