using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TheMisinformant
{
    public partial class GameData : Node
    {
    // Static Instance Property
    private static GameData _instance;
    public static GameData Instance
    {
        get
        {
            // A GameData built here is never added to the scene tree, so _Ready is not called on
            // it and _Ready on a scene instance later replaces it.
            if (_instance == null)
            {
                GD.PrintErr("GameData instance is null! Ensure it is properly added to the scene.");

                // Create a temporary instance to prevent further errors
                _instance = new GameData();

                if (_instance == null)
                {
                    GD.PrintErr("Failed to create a new instance of GameData. Please check the scene setup.");
                }
            }

            return _instance;
        }
    }

    public void flavourRandom()
    {
        // Shuffle using random sort keys
        Random rng = new Random();
        // Take(3) on fewer than three sentences yields what exists, so the result holds 0 to 3
        // entries.
        var selectedSentences = flavourSentences.OrderBy(x => rng.Next()).Take(3).ToList();

        // Check flavour sentences count
        if (selectedSentences.Count == 0) 
        {
            flavourH = $"[b]No major news.[/b]";
            // This prints flavour1 as left from an earlier call, since it is not reset here.
            GD.Print(flavour1 ?? "");
        }
        else 
        {
            flavourH = $"[b]Major news:[/b]";
        }

        // Assign separately parsed sentences
        if (selectedSentences.Count > 0)
        {
            flavour1 = selectedSentences[0];
            GD.Print("Added selected sentence 1 " + flavour1);
        }

        // Slots beyond the selected count keep the sentences from the previous month rather than
        // being cleared.
        if (selectedSentences.Count > 1)
        {
            flavour2 = selectedSentences[1];
            GD.Print("Added selected sentence 2 " + flavour2);
        }

        if (selectedSentences.Count > 2)
        {
            flavour3 = selectedSentences[2];
            GD.Print("Added selected sentence 3 " + flavour3);
        }

        // Clear for next use
        selectedSentences.Clear();
        // The source list is emptied, so the next call shows "No major news" unless new sentences
        // are added first.
        flavourSentences.Clear();
    }

    /// <summary>
    /// Accuracy is a whole percentage; 2 correct out of 3 gives 66.67, rounded to 67.
    /// </summary>
    public void monthlyMath()
    {
        // A zero total would divide by zero; accuracy is reported as 0 instead.
        if (monthlyTotal == 0)
        {
            monthlyAccuracy = 0;

            return;
        }

        // (correct / total) * 100 and round to nearest integer
        monthlyAccuracy = Mathf.RoundToInt((float)monthlyTotalCorrect / monthlyTotal * 100.0f);

        return;
    }

    /// <summary>
    /// Same rounding as the monthly figure, over all articles; 5 of 8 gives 62.5, which rounds to
    /// 62 because RoundToInt rounds halves to even.
    /// </summary>
    public void overallMath()
    {
        if (overallTotal == 0)
        {
            overallAccuracy = 0;

            return;
        }

        // (correct / total) * 100 and round to nearest integer
        overallAccuracy = Mathf.RoundToInt((float) overallTotalCorrect / overallTotal * 100.0f);


        return;
    }

    public override void _Ready()
    {
        GD.Print("GameData is ready.");

        // The last GameData to become ready becomes the shared instance.
        _instance = this;

        GD.Print("GameData initialized.");
    }

    // Articles
    public List<NewspaperReader.Article> Articles { get; set; } = new List<NewspaperReader.Article>();

    // Flavour
    public List<string> flavourSentences { get; set; } = new List<string>();
    public string flavourH = "";
    public string flavour1 = "";
    public string flavour2 = "";
    public string flavour3 = "";

        public int CurrentArticleId { get; set; } = 0;
        public bool ArticlesLoaded { get; set; } = false;
        public int yearNow = 1;
        public int monthNow = 1;
        public int acceptedArticlesThisMonth = 0;
        public int acceptedCorrectly = 0;
        public int fixedArticlesThisMonth = 0;
        public int fixedCorrectly = 0;
        public int rejectedArticlesThisMonth = 0;
        public int rejectedCorrectly = 0;
        public int monthlyTotal = 0;
        public int monthlyTotalCorrect = 0;
        public int monthlyAccuracy = 0;
        public int overallTotal = 0;
        public int overallTotalCorrect = 0;
        public int overallAccuracy = 0;

        // Player Name
        public string playerName = "";

        // Total Savings
        [Export]
        public int savings = 0;

        public int income = 0;

        [Export]
        public int expenses = 30000;

        public int balance = 0;

        public int reputationChange = 0;

        public int currentMoneyAmount = 0;

        // Current Reputation
        public int currentReputation = 50;
    }
}
