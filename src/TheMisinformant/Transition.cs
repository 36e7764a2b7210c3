using System.Threading.Tasks;
using Godot;

namespace TheMisinformant;

// Manger of the transitions, useful to change between scenes and scenes background.
// It calls the right function of the SceneManager, involving position or scene change or bg change or leaderboard list.
public partial class Transition : CanvasLayer
{
    private SceneManager sceneManager;
    private SceneReferences sceneReferences;
    private LeaderboardWriter leaderboardWriter;

    public override void _Ready()
    {
        GD.Print("Transition is ready.");
        sceneManager = (SceneManager)GetNode("/root/SceneManager");
        sceneReferences = (SceneReferences)GetNode("/root/SceneReferences");

        // This relative path needs LeaderboardWriter as a direct child; GetNode fails rather than
        // returning null if it is absent.
        leaderboardWriter = GetNode<LeaderboardWriter>("LeaderboardWriter");
        if (leaderboardWriter != null)
        {
            GD.Print("LeaderboardWriter found!");
        }
        else if (leaderboardWriter == null)
        {
            GD.PrintErr("LeaderboardWriter not found!");
        }
    }

    // change scene transition, just giving a target to switch
    public async void ChangeScene(string target)
    {
        var animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        animationPlayer.Play("dissolve");

        // waiting for the dissolve animation to finish
        await ToSignal(animationPlayer, "animation_finished");

        // Only these two names map to scenes; any other target, including startUp, yields null and
        // logs an error.
        PackedScene sceneToLoad = target switch
        {
            "startGame" => sceneReferences.startGame,
            "mainMenu" => sceneReferences.mainMenu,
            _ => null
        };

        // The fade still reverses when no scene is found, so the screen never stays covered.
        if (sceneToLoad != null)
        {
            sceneManager.ChangeScene(sceneToLoad);
        }
        else
        {
            GD.PrintErr($"Scene '{target}' not found in SceneReferences!");
        }

        // back opacity to normal
        animationPlayer.PlayBackwards("dissolve");
    }

    // change backgrounds transition, to changing rooms
    public async void ChangeBg(TextureRect from, TextureRect to)
    {
        var animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        animationPlayer.Play("dissolve");

        // waiting for the dissolve animation to finish
        await ToSignal(animationPlayer, "animation_finished");

        // set visibility of the correct backgrounds
        from.Visible = false;
        to.Visible = true;

        // back opacity to normal
        animationPlayer.PlayBackwards("dissolve");
    }

    // transition when succeed, before the scene start ending
    public async void VictoryTransition(TextureRect from, TextureRect to)
    {
        var animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        animationPlayer.Play("dissolve");

        await ToSignal(animationPlayer, "animation_finished");
        from.Visible = false;
        to.Visible = true;

        // Holds the new background on screen for one second before fading back in.
        await ToSignal(GetTree().CreateTimer(1.0f), "timeout");

        animationPlayer.PlayBackwards("dissolve");
    }

    // transition when failed, before the scene start ending
    public async Task LostTransition(TextureRect from, TextureRect to, string lossReason)
    {
        var animationPlayer = GetNode<AnimationPlayer>("AnimationPlayer");
        var reasonPlayer = GetNode<AnimationPlayer>("LossReasonPlayer");
        var leaderboardAni = GetNode<AnimationPlayer>("LeaderboardEntry");

        animationPlayer.Play("dissolve");
        await ToSignal(animationPlayer, "animation_finished");

        // The loss reason must match an animation name in LossReasonPlayer.
        reasonPlayer.Play(lossReason);

        from.Visible = false;
        to.Visible = true;

        // Wait for the reason animation to finish
        await ToSignal(reasonPlayer, "animation_finished");

        // Check if the new score is in the top 10
        if (LeaderboardManager.Instance.IsTopTenCandidate(GameData.Instance.yearNow, GameData.Instance.monthNow))
        {
            GD.Print("Made the top 10! Ask for player name.");

            leaderboardAni.Play("Fade");

            // Wait for player to enter their name
            await leaderboardWriter.WritePlayerName();

            leaderboardAni.PlayBackwards("Fade");
        }

        animationPlayer.PlayBackwards("dissolve");
    }
}
