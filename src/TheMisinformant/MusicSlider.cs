/*
 * Binds the slider to the "music" bus. It restores SettingsManager.musicLvl on ready and keeps the
 * bus volume and the stored level in step on each change.
 */
using Godot;

namespace TheMisinformant
{
    public partial class MusicSlider : HSlider
    {
        private int busIndex;
        private SettingsManager settings;

        [Export]
        public string BusName { get; set; } = "";

        public override void _Ready()
        {
            settings = GetNode<SettingsManager>("/root/SettingsManager");
            
            busIndex = AudioServer.GetBusIndex("music");

            ValueChanged += OnValueChanged;

            // The value is set after the subscription, so a change can fire OnValueChanged. The
            // next line covers the case where the value is unchanged and no signal fires.
            Value = settings.musicLvl;
            AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)Value));
        }

        private void OnValueChanged(double value)
        {
            // The slider's linear value is converted to decibels, because bus volumes are set in
            // dB.
            AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)value));
            settings.musicLvl = (float)value;
        }
    }
}
