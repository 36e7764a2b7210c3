using System.Linq;
using Godot;

namespace TheMisinformant;

public partial class AnswerChecker : Node
{
    private GameData gameData;
    private MoneyChanger moneyChanger;
    private ReputationChanger reputationChanger;
    [Export] private int _fReputationReward = 5;
    [Export] private int _fEditReputationPenalty = 0;
    //no reputation penalty for becomming wiser
    [Export] private int _cReputationPenalty = 5;
    [Export] private int _mReputationPenalty = 10;
    [Export] private int _mEditReputationReward = 5;
    [Export] private int _dReputationPenalty = 15;
    [Export] private int _dEditReputationPenalty = 20;

    [Export] private int _baseMoney = 6000;
    [Export] private int _cMoneyReward = 5000;
    [Export] private int _editMoneyReward = 3000;
    [Export] private int _editMoneyPenalty = 3000;

    public override void _Ready()
    {
        GD.Print($"AnswerChecker Ready. Checking dependencies...");
        moneyChanger = GetNodeOrNull<MoneyChanger>("../BG/Money");
        if (moneyChanger == null)
        {
            GD.PrintErr("Error: moneyChanger is NULL! In AnswerChecker _Ready. Check node path.");
        }
        else
        {
            GD.Print("moneyChanger assigned successfully: " + moneyChanger.Name);
        }

        reputationChanger = GetNodeOrNull<ReputationChanger>("../BG/Reputation/Reputation");
        if (reputationChanger == null)
        {
            GD.PrintErr("Error: reputationChanger is NULL! Check node path.");
        }
        else
        {
            GD.Print("reputationChanger assigned successfully: " + reputationChanger.Name);
        }

        GD.Print("AnswerChecker initialized.");
        gameData = GetNode<GameData>("/root/GameData");
        if (gameData == null) GD.PrintErr("GameData not found! Check node path.");
    }

    /// <summary>
    /// Result depends on gameData, which is set in _Ready, so this must not run before the node is
    /// ready.
    /// </summary>
    public float CalculateBaseMoney() //basemoney calculated
    {
        // Zero reputation pays nothing at all rather than the 1.0 multiplier, so the payout jumps
        // from 0 to just over _baseMoney once reputation leaves zero.
        if (gameData.currentReputation == 0)
        {
            return 0;
        }
        // Multiplier grows linearly from 1.0 at reputation 0 to 1.5 at 100, e.g. reputation 40
        // gives 1.2 * 6000 = 7200. Integer reputation is divided as float, so no truncation
        // happens here.
        float mul = (gameData.currentReputation / 100.0f / 2.0f) + 1.0f;
        float basemoney = mul * _baseMoney;
        // The bonus applies only at exactly 100; with defaults full reputation pays 1.5 * 6000 +
        // 1000 = 10000.
        if (gameData.currentReputation == 100)
        {
            basemoney += 1000f;
        }
        return basemoney;

    }



    public void AcceptAnswerCheck()
    {
        GD.Print($"AnswerChecker Instance: {GetInstanceId()}"); //Just for logging purposes, to look at them in case


        //check for stats
        if (GameData.Instance.Articles == null || GameData.Instance.Articles.Count == 0)
        {
            GD.Print("No articles available in GameData.");
            return;
        }

        int id = GameData.Instance.CurrentArticleId;
        // Find returns the first article with the matching id, so duplicate ids after the first
        // are never scored.
        NewspaperReader.Article answeredArticle = GameData.Instance.Articles.Find(a => a.Id == id);
        if (answeredArticle != null)
        {
            GD.Print("Article Type: " + answeredArticle.Type);


            //add flavour

            if (!string.IsNullOrEmpty(answeredArticle.Accept))
            {
                // Flavour is recorded before scoring, so it is kept even if scoring later fails.
                gameData.flavourSentences.Add(answeredArticle.Accept);
                GD.Print($"Added Id:{answeredArticle.Id}, accept, '{answeredArticle.Accept}' to flavour sentences.");
            }
            else
            {
                GD.Print($"Added Id:{id} had no flavour yet.");
            }
        }
        else
        {
            GD.Print($"Article with ID {id} not found in GameData.");
            return;
        }


        //calculate how much money to get from the guess

        if (moneyChanger == null)
        {
            GD.PrintErr("Error: moneyChanger is null! In AcceptAnswerCheck");
        }
        else
        {
            GD.Print("moneyChanger is not null.");
        }

        if (reputationChanger == null)
        {
            GD.PrintErr("Error: reputationChanger is null!");
        }
        else
        {
            GD.Print("reputationChanger is not null.");
        }


        int moneyToChange = 0;
        int reputationToChange = 0;
        
        // Rounded once here so later integer rewards and penalties add exactly; every accepted
        // article earns this base before type adjustments.
        moneyToChange += (int)Mathf.Round(CalculateBaseMoney()); //base money for each guess is about 6000 scrungle.

        // Clickbait is checked against 1 only; any other value counts as not clickbait here and in
        // the Fact branch below.
        if (answeredArticle.Clickbait == 1)
        {
            //if it's clickbait
            moneyToChange += _cMoneyReward;
            reputationToChange -= _cReputationPenalty;
        }

        // Type is matched by exact, case-sensitive string; an unknown type still gets base money
        // and clickbait effects but no reputation change for type and no correct count.
        if (answeredArticle.Type == "Fact")
        {
            //if a real fact
            if (answeredArticle.Clickbait == 0) //not accepting clickbait always increases reputation. Accepting a non-clickbait fact, increases it even more
            {
                reputationToChange += _fReputationReward;
            }

            // Only accepting a Fact counts as a correct accept, and it counts whether or not the
            // fact is clickbait.
            gameData.acceptedCorrectly++;
            gameData.monthlyTotalCorrect++;
            gameData.overallTotalCorrect++;
        }
        else if (answeredArticle.Type == "Edit")
        {
            //if fact got edited
            reputationToChange -= _mReputationPenalty;
        }
        else if (answeredArticle.Type == "Disinformation")
        {
            //if it's a full lie
            reputationToChange -= _dReputationPenalty;
        }

        // Both changers are only logged when null above, so a missing node fails here after the
        // correct counters have already been incremented.
        moneyChanger.ChangeMoney(moneyToChange);
        reputationChanger.ChangeReputation(reputationToChange);
    }

    public void EditAnswerCheck()
    {
        //check for stats
        if (GameData.Instance.Articles == null || GameData.Instance.Articles.Count == 0)
        {
            GD.Print("No articles available in GameData.");
            return;
        }

        int id = GameData.Instance.CurrentArticleId;
        NewspaperReader.Article answeredArticle = GameData.Instance.Articles.Find(a => a.Id == id);
        if (answeredArticle != null)
        {
            GD.Print("Article Type: " + answeredArticle.Type);
            

            //add flavour

            if (!string.IsNullOrEmpty(answeredArticle.Edit))
            {
                gameData.flavourSentences.Add(answeredArticle.Edit);
                GD.Print($"Added Id:{answeredArticle.Id}, edit, '{answeredArticle.Edit}' to flavour sentences.");
            }
            else
            {
                GD.Print($"Added Id:{answeredArticle.Id} had no flavour yet.");
            }
        }
        else
        {
            GD.Print($"Article with ID {id} not found in GameData.");
            return;
        }




        //calculate how much money to get from the guess
        int moneyToChange = 0;
        int reputationToChange = 0;
        
        // Editing pays the same reputation-scaled base as accepting, then adjusts by type.
        moneyToChange += (int)Mathf.Round(CalculateBaseMoney());
        
        if (answeredArticle.Clickbait == 1)
        {
            //if it's clickbait
            moneyToChange += _cMoneyReward;
            reputationToChange -= _cReputationPenalty;
        }

        if (answeredArticle.Type == "Fact")
        {
            //if a real fact
            moneyToChange -= _editMoneyPenalty;
            // With the default 0 an edited fact costs money but no reputation.
            reputationToChange -= _fEditReputationPenalty;

        }
        else if (answeredArticle.Type == "Edit")
        {
            //if fact got edited
            moneyToChange += _editMoneyReward;
            reputationToChange += _mEditReputationReward;

            // Only editing an edited article counts as a correct fix.
            gameData.fixedCorrectly++;
            gameData.monthlyTotalCorrect++;
            gameData.overallTotalCorrect++;
        }
        else if (answeredArticle.Type == "Disinformation")
        {
            //if it's a full lie
            moneyToChange -= _editMoneyPenalty;
            // Editing a lie costs more reputation than accepting it with defaults (20 versus 15)
            // and also loses money.
            reputationToChange -= _dEditReputationPenalty;
        }

        moneyChanger.ChangeMoney(moneyToChange);
        reputationChanger.ChangeReputation(reputationToChange);
    }

    /// <summary>
    /// Rejecting changes no money or reputation; it only updates correct counts and adds no flavour
    /// sentence.
    /// </summary>
    public void RejectAnswerCheck()
    {
        GD.Print($"AnswerChecker Instance: {GetInstanceId()}");


        //check for stats
        if (GameData.Instance.Articles == null || GameData.Instance.Articles.Count == 0)
        {
            GD.Print("No articles available in GameData.");
            return;
        }

        int id = GameData.Instance.CurrentArticleId;
        NewspaperReader.Article answeredArticle = GameData.Instance.Articles.Find(a => a.Id == id);
        if (answeredArticle != null)
        {
            GD.Print("Article Type: " + answeredArticle.Type);
            
            
            
        }
        else
        {
            GD.Print($"Article with ID {id} not found in GameData.");
            return;
        }

        // Only rejecting Disinformation counts as correct; rejecting an edited article gets no
        // credit.
        if (answeredArticle.Type == "Disinformation")
        {
            gameData.rejectedCorrectly++;
            gameData.monthlyTotalCorrect++;
            gameData.overallTotalCorrect++;
        }
    }
    public override void _Process(double delta)
    {
        // Runs every frame, so a missing money node logs an error on each frame.
        if (moneyChanger == null) GD.PrintErr("moneyChanger became NULL during runtime!");
    }
}
