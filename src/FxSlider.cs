using Godot;

public partial class FxSlider : HSlider
{
    [Export] public string BusName { get; set; } = "";  // Assign this in the Inspector
    private int busIndex;
    

    public override void _Ready()
    {
        // Always uses the "sfx1" bus; BusName is not read.
        busIndex = AudioServer.GetBusIndex("sfx1");  // Get the index of the sfx1 bus
        ValueChanged += OnValueChanged;

        // Initialize slider value from current bus volume
        Value = Mathf.DbToLinear(AudioServer.GetBusVolumeDb(busIndex));
    }

    private void OnValueChanged(double value)
    {
        // A value of 0 converts to negative infinity dB, which silences the bus.
        AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)value));
       
    }
}
