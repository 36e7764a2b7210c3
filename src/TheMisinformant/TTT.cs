/*
 * Builds the game-over newspaper page. SetText picks the exported BBCode article that matches the
 * loss reason and inserts the player name from the GameData singleton in place of {playerName}. It
 * then writes the result to the exported paperText label.
 */
using Godot;
using System;

namespace TheMisinformant
{
    public partial class TTT : Control
    {
        [Export]
        public RichTextLabel paperText;

        /// <summary>
        /// Both articles can be edited in the inspector and must keep the literal {playerName}
        /// placeholder for the name to appear.
        /// </summary>
        [Export(PropertyHint.MultilineText)]
        public string moneyLossText = "[b]JUSTICE IS SERVED TO THE COMMON MAN[/b]\n\nThe greedy news outlet, \"The Daily Truth,\" has finally gone out of business. Their attempts to rob hard-working citizens of their money by spreading fake news yielded only their own bankruptcy, and the world is a better place for it.\n\nThe former CEO, {playerName}, has been spotted living on the street, eating from people's dumpsters. Clearly there is no limit to the degeneracy this villain will sink to.";

        [Export(PropertyHint.MultilineText)]
        public string reputationLossText = "[b]THE GREAT DECEIVER IS NO MORE[/b]\n\nThe worst news outlet of all time, \"The Daily Truth,\" has published their last piece of propaganda after doing so one time too many. The practices of the former CEO, {playerName}, stood as the greatest monument to humanity's sins since the original Fall of Man, but the people could not be fooled forever.\n\nNow the enlightened readership of Trash Talk Times grows each day. We are entering a new age of truth and morality.";

        public void SetText(string lossReason)
        {
            var lastName = GameData.Instance.playerName;

            // The reason is lowercased, so letter case does not matter. Only "money" and
            // "reputation" have an arm, and any other value throws SwitchExpressionException.
            var text = lossReason.ToLower() switch
            {
                "money" => moneyLossText,
                "reputation" => reputationLossText,
            };

            // The name is inserted only when it is non-null and non-empty.
            if (!string.IsNullOrEmpty(lastName))
            {
                text = text.Replace("{playerName}", lastName);
            }
            else
            {
                // With no name, the placeholder is dropped together with the commas on both sides so
                // the sentence still reads, e.g. "The former CEO, {playerName}, has" becomes "The former CEO has".
                text = text.Replace(", {playerName}, ", " ");
            }

            paperText.Text = text;
        }
    }
}
