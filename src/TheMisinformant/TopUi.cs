using Godot;

namespace TheMisinformant;

public partial class TopUi : Control
{
	// | ! Variables ! |
	// Exported | Essential |
	[Export] public MoneyChanger _moneyChanger;
	[Export] public ReputationChanger _reputationChanger;
	[Export] public TextureRect[] icons;

	// | ! Methods ! |
	// Default
	// Called when the node enters the scene tree for the first time.
	public override void _Ready() {
		// Prints
		GD.Print("TopUI is ready.");

		// Every icon starts hidden; a null entry in the exported array would throw here and stop
		// the rest of _Ready.
		foreach (TextureRect icon in icons) { icon.Visible = false; }
	}

	/// <summary>
	/// The options node is looked up relative to the parent, so TopUi must stay a sibling of
	/// CanvasLayer.
	/// </summary>
	private void optionsButtonPressed() {
		// Play button sound
		AudioController.Instance.PlayButton();

		// Haptic feedback
		Input.VibrateHandheld(1, 1);

		// Get game options node
		GameOptions gameOptions = GetParent().GetNode<GameOptions>("CanvasLayer/GameOptions");

		// Game options up
		gameOptions.GameOptionsUp();
	}
}
