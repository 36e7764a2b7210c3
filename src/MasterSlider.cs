using Godot;

public partial class MasterSlider : HSlider
{
    [Export] public string BusName { get; set; } = "";  // Assign this in the Inspector
    private int busIndex;
    

    public override void _Ready()
    {
        // Always uses the "Master" bus; BusName is not read.
        busIndex = AudioServer.GetBusIndex("Master");  // Get the index of the Master bus
        ValueChanged += OnValueChanged;

        // Initialize slider value from current bus volume
        Value = Mathf.DbToLinear(AudioServer.GetBusVolumeDb(busIndex));
    }

    private void OnValueChanged(double value)
    {
        // A value of 0 converts to negative infinity dB, which mutes all output.
        AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)value));
        
    }
}
