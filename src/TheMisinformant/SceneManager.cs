/*
 * Swaps the running scene for a given packed scene, logging success or the returned error code; at
 * startup it also looks up the shared SceneReferences node under the root.
 */
namespace TheMisinformant;

using Godot;

public partial class SceneManager : Node
{
    private SceneReferences sceneReferences;

    public override void _Ready()
    {
        GD.Print("SceneManager is ready.");
        GD.Print("SceneManager initialized.");
        sceneReferences = GetNode<SceneReferences>("/root/SceneReferences");

        if (sceneReferences != null)
        {
            GD.Print("SceneReferences found.");
        }
        else
        {
            GD.PrintErr("SceneReferences not found."); 
        }
    }

    public void ChangeScene(PackedScene newScene)
    {
        if (newScene != null)
        {
            // A null scene is rejected before this call, so only a real failure code reaches the
            // error log.
            var errorCode = GetTree().ChangeSceneToPacked(newScene);
            if (errorCode != Error.Ok)
            {
                GD.PrintErr("Failed to change scene: " + errorCode);
            }
            else
            {
                GD.Print("Scene changed successfully.");
            }
        }
        else
        {
            GD.PrintErr("Scene is null, cannot change scene.");
        }
    }
}
