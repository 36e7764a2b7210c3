/*
 * Walks the player through a fixed list of onboarding messages, showing each one in a rich text
 * label and, where a step has a sprite, making that part of the HUD visible. _Ready looks up the
 * label and button, hides all five exported sprites and builds the step list. StartTutorial must
 * then be called to draw step 0. Each next-button press plays a sound, vibrates, moves currentStep
 * forward and redraws. After the last step, the node frees itself and calls SetGame on a sibling
 * GameScene node.
 */
using Godot;
using Godot.Collections;
using System;
using System.Collections.Generic;

namespace TheMisinformant;

public partial class TutorialManager : Control
{
    
    /// <summary>
    /// Receives the text of each step; it is found by path in _Ready, not exported.
    /// </summary>
    private RichTextLabel tutorialText;
    private Button nextButton;
    /// <summary>
    /// These five sprites have to be assigned in the editor, because _Ready sets Visible on each
    /// one directly.
    /// </summary>
    [Export] public Sprite2D moneyUi;
    [Export] public Sprite2D repUi;
    [Export] public Sprite2D settingsUi;
    [Export] public Sprite2D calendarUi;
    [Export] public Sprite2D buttonsIcon;
    

    /// <summary>
    /// Index into tutorialSteps of the step on screen; it starts at 0 and only OnNextButtonPressed
    /// increases it.
    /// </summary>
    private int currentStep = 0;
    private List<TutorialStep> tutorialSteps;

    public override void _Ready()
    {
        // Get nodes
        tutorialText = GetNode<RichTextLabel>("TutorialPanel/TutorialText");
        nextButton = GetNode<Button>("TutorialPanel/NextButton");

        // Hide UI sprites initially (ShowCurrentStep() makes them visible when needed)
        moneyUi.Visible = false;
        repUi.Visible = false;
        settingsUi.Visible = false;
        calendarUi.Visible = false;
        buttonsIcon.Visible = false;
        


        // List of tutorial steps, each will have text and an optional image
        tutorialSteps = new List<TutorialStep>
        {
            new TutorialStep("Welcome to your internship at The Daily Truth! In this game you decide which articles get published on the newspaper."), // no image
            new TutorialStep("You need to earn a certain amount of money to keep the company afloat every month. If you dont meet the monthly goal, you'll lose. Any extra funds will be saved for future months!", moneyUi), // img: moneyUi
            new TutorialStep("Reputation determines how the public views your newspaper. If your reputation is 0 % at the end of the month, you'll lose. Reputation also works as a multiplier for your income. The more people read your paper, the more money you'll make!", repUi), // img: repUi
            new TutorialStep("Each month lasts 100 seconds. Survive for 6 months to retire as a respected and successful journalist!", calendarUi), // img: calendarUi
            new TutorialStep("You will be presented with different types of articles: Fact, Misinformation, and Disinformation. Fact is safe to publish, Misinformation needs to be fixed, and Disinformation should be rejected!"), // no image
            new TutorialStep("You have three options for each article: Publish, Fix, or Reject.", buttonsIcon), // img: buttonsIcon
            new TutorialStep("Every published article will earn you money based on your reputation. Publishing Mis- or Disinformation hurts your reputation."), // no image
            new TutorialStep("Fixing an article costs you money, but lets you correct a mistake in it. Fixing Misinformation gives you extra money. You cannot fix Disinformation and fixing an already factual article is a waste of rescources!"), // no image
            new TutorialStep("Rejected articles wont get published. Rejecting doesn't cost anything but you also wont gain anything. Disinformation should always be rejected to avoid losing reputation."), // no image
            new TutorialStep("Some articles are clickbait. Any article type can be clickbait. Publishing clickbait articles gives you extra money but also harms your reputation slightly on top of the penalty of the article type!"), // no image
            new TutorialStep("As the months pass and your company gets bigger, the cost of running it grows as well. You’ll need to make decisions faster to stay ahead!"), // no image
            new TutorialStep("You can access the settings from the gear icon, but it won't stop the march of time, you don't have such powers. If you quit midway, your progress won't be saved either.", settingsUi), // img: settingsUi
            new TutorialStep("Now you are ready to jump into the boots of a CEO and begin your journey as a trusted news source! Get to work and remember, BREAK THE FAKE!") // no image
        };
    }

    /// <summary>
    /// Call this after _Ready has run, because ShowCurrentStep reads the list and label set up
    /// there.
    /// </summary>
    public void StartTutorial()
    {
        ShowCurrentStep();
    }

    private void ShowCurrentStep()
    {
        // Show text of current step
        tutorialText.Text = tutorialSteps[currentStep].Text;
        // Hide previous step's img
        if (currentStep > 0)
        {
            // Only the previous step's image is hidden; steps advance one at a time, so at most
            // one sprite is on at once. For example, going from step 1 (moneyUi) to step 2 hides
            // moneyUi and then shows repUi.
            if (tutorialSteps[currentStep - 1].Img != null)
            {
                tutorialSteps[currentStep - 1].Img.Visible = false;
            }
        }
        // Show current step's image
        if (tutorialSteps[currentStep].Img != null)
        {
            tutorialSteps[currentStep].Img.Visible = true;
        }

        // Change button text to "Start" on last step
        if (currentStep == tutorialSteps.Count - 1)
        {
            // The button text is never set back, so it stays "Start" once the final step is
            // reached.
            nextButton.Text = "Start";
        }
    }

    public void OnNextButtonPressed()
    {
        AudioController.Instance.PlayButton();
        Input.VibrateHandheld(1, 1.0f);

        // The increment comes before the bounds check. On the last step (index 12 of 13 entries)
        // it becomes 13, which equals Count and takes the else branch.
        currentStep++;
        if (currentStep < tutorialSteps.Count)
        {
            ShowCurrentStep();
        }
        else
        {
            // QueueFree only removes the node at the end of the frame, so GetParent on the next
            // lines still returns the parent.
            QueueFree();
            GD.Print("Tutorial node queuefree done.");
            // GameScene is looked up as a sibling under the tutorial's parent, and SetGame starts
            // play once the tutorial ends.
            GameScene gameScene = GetParent().GetNodeOrNull<GameScene>("GameScene");
            gameScene.SetGame();
        }
    }
}

// Basic TutorialStep class that holds text and image
public class TutorialStep
{
    /// <summary>
    /// Null for steps built with the text-only constructor; ShowCurrentStep checks for null before
    /// changing visibility.
    /// </summary>
    public string Text { get; }
    public Sprite2D Img { get; }

    public TutorialStep(string text, Sprite2D img)
    {
        Text = text;
        Img = img;
    }

    /// <summary>
    /// Leaves Img null, meaning the step shows no sprite.
    /// </summary>
    public TutorialStep(string text)
    {
        Text = text;
    }
}
