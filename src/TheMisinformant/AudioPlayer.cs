using Godot;

namespace TheMisinformant;

public partial class AudioPlayer : AudioStreamPlayer
{
	// | ! Variables ! |
	// Non-Essential
	private bool _isLooping = false; // If the audio is looping

	// | ! Methods ! |
	// Default
	// Called when the node enters the scene tree for the first time.
	public override void _Ready() {
		// print
		GD.Print("AudioPlayer is ready.");
		
		// For error checking lol
		if (this == null)
		{
			GD.PrintErr("Error: AudioStreamPlayer not found! Check node path.");
		}
		else
		{
			GD.Print("Success: AudioStreamPlayer found!");
		}
	}
	
	// Public

	// Play the audio
	public void PlaySound()
	{
		if (this != null)
		{
			Play();
			GD.Print("Playing sound...");
		}
		else
		{
			GD.PrintErr("Error: AudioStreamPlayer is null!");
		}
	}
	
	// Loop the audio
	public void LoopSound()
	{
		if (this != null && _isLooping == false)
		{
			Play();
			GD.Print("Looping sound...");
			
			// The thing that does it
			Finished += LoopPartTwo;
			// The flag keeps LoopSound from subscribing LoopPartTwo twice, which would call Play
			// twice on each Finished.
			_isLooping = true; // Because it is
		}
		else
		{
			GD.PrintErr("Error: AudioStreamPlayer is null or already looping!");
		}
	}
	
	// The thing that plays the thing
	private void LoopPartTwo()
	{
		// Play with no position restarts the stream from the start each time it finishes.
		Play();
		GD.Print("Looping sound back...");
	}
	
	// To stop ze looping
	public void StopLoop()
	{
		if (_isLooping)
		{
			// Unsubscribing does not halt the current pass; the sound plays to its end and then
			// stays silent.
			Finished -= LoopPartTwo;
			_isLooping = false;
			GD.Print("Looping stopped.");
		}
	}
}
