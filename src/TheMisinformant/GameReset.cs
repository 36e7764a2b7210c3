/*
 * Returns a run to its starting state when ResetGame is called: it looks up the shared game,
 * newspaper and monthly report nodes under the scene root, has the game scene clear its stamps and
 * release the two report instances, then overwrites every counter, money, reputation and text
 * field in the shared game data.
 */
namespace TheMisinformant;

using Godot;

public partial class GameReset : Node2D
{
    private GameData gameData;

    private GameScene gameScene;

    private Node2D _newspaperInstance = null;

    private Node2D _monthlyReportInstance = null;

    public void ResetGame()
    {
        // Nodes are fetched on each call, so the reset acts on whatever instances sit under the
        // root at that moment.
        gameData = GetNode<GameData>("/root/GameData");
        gameScene = GetNode<GameScene>("/root/GameScene");
        _newspaperInstance = GetNode<NewspaperScene>("/root/NewspaperScene");
        _monthlyReportInstance = GetNode<MonthlyReportScene>("/root/MonthlyReportScene");

        ResetGameScene();
        ResetGameData();
    }
    
    private void ResetGameScene()
    {
        gameScene.RemoveStamps();
        gameScene.CleanupInstance(ref _newspaperInstance);
        gameScene.CleanupInstance(ref _monthlyReportInstance);
    }

    private void ResetGameData()
    {
        gameData.CurrentArticleId = 0;
        gameData.ArticlesLoaded = false;

        gameData.yearNow = 1;
        gameData.monthNow = 1;
        
        gameData.acceptedArticlesThisMonth = 0;
        gameData.acceptedCorrectly = 0;
        gameData.fixedArticlesThisMonth = 0;
        gameData.fixedCorrectly = 0;
        gameData.rejectedArticlesThisMonth = 0;
        gameData.rejectedCorrectly = 0;       
        gameData.monthlyTotal = 0;
        gameData.monthlyTotalCorrect = 0;
        gameData.monthlyAccuracy = 0;
        gameData.overallTotal = 0;
        gameData.overallTotalCorrect = 0;  
        gameData.overallAccuracy = 0;

        gameData.savings = 0;
        gameData.income = 0;
        // Expenses and reputation restart at fixed non-zero values, unlike the other counters,
        // which return to zero.
        gameData.expenses = 30000;
        gameData.balance = 0;

        gameData.reputationChange = 0;

        gameData.flavour1 = "";
        gameData.flavour2 = "";
        gameData.flavour3 = "";

        gameData.currentMoneyAmount = 0;
        gameData.currentReputation = 50;

        gameData.playerName = "";
    }
}
