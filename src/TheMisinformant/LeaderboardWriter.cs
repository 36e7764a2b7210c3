/*
 * Collects a player name through a LineEdit and hands it to waiting code as a Task. _Ready hides
 * the field and wires up a live remaining-character counter. WritePlayerName shows the field and
 * returns a pending task. OnTextSubmitted checks each submission; only a name that passes is
 * stored in GameData, passed to LeaderboardManager with the current year, month and accuracy, and
 * used to complete the task. A rejected submission leaves the field open and the task pending.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TheMisinformant
{
    public partial class LeaderboardWriter : Node
    {
        private string playerName = "";
    
        [Export] private LineEdit lineEdit;
        [Export] private RichTextLabel charCountLabel;
        [Export] private RichTextLabel warningLabel;
        
        private TaskCompletionSource<string> nameEnteredTCS;
        private const int MaxCharacterLimit = 12;
        
        /// <summary>
        /// Checked one character at a time on submit, so a single character outside this set, such
        /// as a tab, rejects the whole name.
        /// </summary>
        private static readonly HashSet<char> AllowedCharacters = new HashSet<char>(
            "abcdefghijklmnopqrstuvwxyzåäöABCDEFGHIJKLMNOPQRSTUVWXYZÅÄÖ0123456789.,;:'\"!?()[]+-*/= "
        );


        public override void _Ready()
        {
            GD.Print("LeaderboardWriter is ready");
            lineEdit.Visible = false;
            
            // The field and the counter share one limit, so 5 typed characters show "7 characters
            // left".
            lineEdit.MaxLength = MaxCharacterLimit;
            charCountLabel.Visible = true;
            UpdateCharacterCount();
            lineEdit.Connect("text_changed", new Callable(this, nameof(OnTextChanged)));
        }

        public Task<string> WritePlayerName()
        {
            lineEdit.Visible = true;
            lineEdit.GrabFocus();

            // Skapa en ny TaskCompletionSource för att vänta på spelarens input
            nameEnteredTCS = new TaskCompletionSource<string>();
            
            // Disconnecting first keeps a single connection when WritePlayerName is called more
            // than once, so each submit runs OnTextSubmitted once and completes the most recently
            // created task.
            var callable = new Callable(this, nameof(OnTextSubmitted));
            if (lineEdit.IsConnected("text_submitted", callable))
            {
                lineEdit.Disconnect("text_submitted", callable);
            }
            lineEdit.Connect("text_submitted", callable);
            
            return nameEnteredTCS.Task;
        }

        
        private void OnTextSubmitted(string text)
        {
            // Trimming first stores "  Ann " as "Ann" and reduces an all-space entry to empty.
            // Inner spaces are kept because space is in the whitelist.
            var trimmedText = text.Trim();

            // Kolla om namnet är tomt
            if (string.IsNullOrWhiteSpace(trimmedText))
            {
                warningLabel.Text = "Name is empty. Please enter a valid name.";
                lineEdit.GrabFocus();
                return;
            }

            // Kolla varje tecken mot whitelist
            foreach (var c in trimmedText)
            {
                if (!AllowedCharacters.Contains(c))
                {
                    warningLabel.Text = $"Invalid character detected: '{c}'";
                    lineEdit.GrabFocus();
                    return;
                }
            }

            // Om allt är giltigt:
            playerName = trimmedText;
            GameData.Instance.playerName = playerName;

            lineEdit.Visible = false;
            WriteToJsonFile();

            // The name is saved to GameData and the leaderboard before the result is set, so the
            // code awaiting the task resumes with the entry already recorded.
            nameEnteredTCS?.SetResult(playerName);
        }
        
        private void OnTextChanged(string newText)
        {

            UpdateCharacterCount();
        }

        private void UpdateCharacterCount()
        {
            int remainingChars = MaxCharacterLimit - lineEdit.Text.Length;
            charCountLabel.Text = $"{remainingChars} characters left";
        }
        
        private void WriteToJsonFile()
        {
            int gameYear = GameData.Instance.yearNow;
            int gameMonth = GameData.Instance.monthNow;
            int overallAccuracy = GameData.Instance.overallAccuracy;
            LeaderboardManager.Instance.AddNewEntry(playerName, gameYear, gameMonth, overallAccuracy);
        }
    }
}
