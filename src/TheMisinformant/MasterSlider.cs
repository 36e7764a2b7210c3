/*
 * Binds the slider to the "Master" audio bus. When ready, it loads the stored linear level, and
 * after that each change writes both the bus volume in decibels and SettingsManager.masterLvl.
 */
using Godot;

namespace TheMisinformant
{
    public partial class MasterSlider : HSlider
    {
        private int busIndex;
        private SettingsManager settings;

        [Export]
        public string BusName { get; set; } = "";

        public override void _Ready()
        {
            settings = GetNode<SettingsManager>("/root/SettingsManager");
            
            busIndex = AudioServer.GetBusIndex("Master");

            ValueChanged += OnValueChanged;

            Value = settings.masterLvl;
            AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)Value));
        }

        private void OnValueChanged(double value)
        {
            // A slider value of 1.0 gives 0 dB and 0.5 gives about -6 dB.
            AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)value));
            settings.masterLvl = (float)value;
        }
    }
}
