/*
 * Slider that sets the "music" audio bus volume, converting its linear value to decibels.
 */
using Godot;

public partial class MusicSlider : HSlider
{
	[Export]
	public string BusName { get; set; } = "";

	private int busIndex;

	public override void _Ready()
	{
		busIndex = AudioServer.GetBusIndex("music");

		ValueChanged += OnValueChanged;

		// For example, a bus at 0 dB starts the slider at 1.0.
		Value = Mathf.DbToLinear(AudioServer.GetBusVolumeDb(busIndex));
	}

	private void OnValueChanged(double value)
	{
		// A value of 0.5 gives about -6 dB.
		AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)value));
	}
}
