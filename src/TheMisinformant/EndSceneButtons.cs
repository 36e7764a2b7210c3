using Godot;

namespace TheMisinformant;

public partial class EndSceneButtons : Control
{
    private SceneManager sceneManager;
    private SceneReferences sceneReferences;
    private Transition transition;
    private Button continueButton;
    private GameReset gameReset;
    private GameScene gameScene;      
    private Control companyLetter;

     private Control topUI;

    private MonthTimer monthTimer;

    [Export]
    private TextureRect victoryScreen;
    
    private TextureRect officeScreen;

    private AnimationPlayer buttonContainerAni;
    private TextureRect warning;

    public override void _Ready()
    {
        transition = (Transition)GetNode("/root/Transition");
        sceneManager = (SceneManager)GetNode("/root/SceneManager");
        sceneReferences = (SceneReferences)GetNode("/root/SceneReferences");
        continueButton = GetNode<Button>("ButtonContainer/ContinueButton");
        buttonContainerAni = GetNode<AnimationPlayer>("AnimationPlayerEndButtons");
        gameReset = (GameReset)GetNode("/root/GameReset");
        gameScene = (GameScene)GetNode("/root/GameScene");
        companyLetter = gameScene.GetNode<Control>("CompanyLetter");
        // The office background sits two levels up, next to this control's parent, so this path
        // depends on the scene tree layout.
        officeScreen = GetParent().GetParent().GetNode<TextureRect>("Office");
        topUI = gameScene.GetNode<TopUi>("TopUI");
        monthTimer = topUI.GetNode<MonthTimer>("BG/Calendar");

        warning = GetNode<TextureRect>("WarningBox2");
        warning.Visible = false;        
    }

    /// <summary>
    /// Each call flips the current state, so two calls in a row bring it back to where it started.
    /// </summary>
    private void ToggleContinueButton() // Toggles the visibility of the continue button
    {
        if (continueButton != null){
            continueButton.Visible = !continueButton.Visible;
        }
    }

    public void OnMainMenuPressed()
    {
        // A finished loss goes straight back to the main menu; otherwise the run is still going,
        // so the warning box is shown and nothing is reset until the player confirms.
        if (gameScene.isEndingLossActive == true)
        {
            gameReset.ResetGame();
            gameScene.isEndingLossActive = false;
            gameScene.haveYouWonOrLost = false;
            gameScene.isEndingVictoryActive = false;
            gameScene.gameButtonVisibilityTriggered = false;
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1.0f);
            
            if (sceneManager != null && sceneReferences != null)
            {
                GD.Print("Back to MainMenu started!");
                // Music and ambience are stopped before the transition so they do not carry over
                // into the main menu.
                AudioController.Instance.PlayMusic("Stop");
                AudioController.Instance.PlayAmbience("Stop");
                transition.ChangeScene("mainMenu");
            }
            else
            {
                GD.PrintErr("SceneManager or SceneReferences is null, cannot change scene to main menu.");
            }
        }
        else
        {
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1.0f);
            warning.Visible = true;        
        }
    }

    public void OnWarningYesPressed()
    {
        // This repeats the loss path of OnMainMenuPressed without checking isEndingLossActive, so
        // confirming the warning always resets the game and leaves.
        gameReset.ResetGame();
            gameScene.isEndingLossActive = false;
            gameScene.haveYouWonOrLost = false;
            gameScene.isEndingVictoryActive = false;
            gameScene.gameButtonVisibilityTriggered = false;
            AudioController.Instance.PlayButton();
            Input.VibrateHandheld(1, 1.0f);
            
            // The scene change only happens when both autoloads were found in _Ready; transition
            // itself is not checked.
            if (sceneManager != null && sceneReferences != null)
            {
                GD.Print("Back to MainMenu started!");
                AudioController.Instance.PlayMusic("Stop");
                AudioController.Instance.PlayAmbience("Stop");
                transition.ChangeScene("mainMenu");
            }
            else
            {
                GD.PrintErr("SceneManager or SceneReferences is null, cannot change scene to main menu.");
            }
    }

    public void OnWarningCancelPressed()
    {
        AudioController.Instance.PlayButton();
        Input.VibrateHandheld(1, 1.0f);
        warning.Visible = false;        
    }

    /// <summary>
    /// This is async void because it is a signal handler; any code after the await runs on a later
    /// frame, after the timer fires.
    /// </summary>
    private async void OnContinuePressed()
    {
        AudioController.Instance.PlayButton();
        Input.VibrateHandheld(1, 1.0f);

        // The letter is hidden and the buttons fade out first, so nothing on the ending screen can
        // be pressed again during the wait.
        companyLetter.Visible = false;
        buttonContainerAni.Play("fade_out");        
        transition.ChangeBg(victoryScreen, officeScreen);
        
        // The pause of 0.7 seconds lets the fade-out and background swap finish before the game
        // state is reset and the game restarts underneath.
        await ToSignal(GetTree().CreateTimer(0.7f), "timeout");
        
        gameScene.isEndingVictoryActive = false;
        gameScene.haveYouWonOrLost = false;
        gameScene.gameButtonVisibilityTriggered = false;
        topUI.Visible = true;
        gameScene.trophy.Visible = true;
        
        // Both tracks are stopped before GameMusic starts, so the victory audio cannot keep
        // playing over it.
        AudioController.Instance.PlayAmbience("Stop");
        AudioController.Instance.PlayMusic("Stop");
        AudioController.Instance.PlayMusic("GameMusic");
        
        // StartGame comes before ContinueAfterVictory so the calendar resumes only once the game
        // is running again.
        gameScene.StartGame();
        monthTimer.ContinueAfterVictory();
        GD.Print("Restarted succesfully!");
    }
}
