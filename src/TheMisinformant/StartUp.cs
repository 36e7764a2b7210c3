using Godot;

namespace TheMisinformant;

public partial class StartUp : Control
{
	// | ! Variables ! |
	// Essentials
	private Transition transition;

	// | ! Methods ! |
	// Default
	// Called when the node enters the scene tree for the first time.
	public override void _Ready() {
		// Get Transition
		transition = GetNode<Transition>("/root/Transition");
	}

	// Public
	// Start the game
	public void startGame() {
		// Change scene
		transition.ChangeScene("mainMenu");
	}
}
