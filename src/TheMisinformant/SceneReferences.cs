using Godot;

namespace TheMisinformant;

// Manager holding all scene references in game.
public partial class SceneReferences : Node
{
    // Scene references to change between
    [Export] public PackedScene startGame;
    /// <summary>
    /// Only startGame and mainMenu are looked up by Transition.ChangeScene; other names log an
    /// error there.
    /// </summary>
    [Export] public PackedScene mainMenu;
    [Export] public PackedScene startUp;

    public override void _Ready()
    {
        GD.Print("SceneReferences is ready.");

        // To confirm its valid, can be accessed
        GD.Print("SceneReferences initialized.");
    }
}
