/*
 * Binds a horizontal slider to the volume of the sfx1 audio bus, taking its starting level from
 * the SettingsManager autoload and writing each change back there so it can be saved later.
 */
using Godot;

namespace TheMisinformant
{
    public partial class FxSlider : HSlider
    {
        [Export] public string BusName { get; set; } = "";
        private int busIndex;
        private SettingsManager settings;

        public override void _Ready()
        {
            settings = GetNode<SettingsManager>("/root/SettingsManager");

            busIndex = AudioServer.GetBusIndex("sfx1");

            this.ValueChanged += OnValueChanged;

            Value = settings.sfxLvl;
            // Applies the volume directly, since assigning an unchanged Value emits no
            // ValueChanged signal.
            AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)Value));
        }

        private void OnValueChanged(double value)
        {
            AudioServer.SetBusVolumeDb(busIndex, Mathf.LinearToDb((float)value));
            settings.sfxLvl = (float)value;
        }
    }
}
