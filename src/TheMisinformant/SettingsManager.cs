/*
 * Keeps the tutorial flag and three volume levels in a config file in the user data directory. On
 * ready it loads that file. If loading fails for any reason, it applies defaults and writes them
 * at once, so the file exists afterward. SaveSettings writes all four values under one "Settings"
 * section and prints each key for debugging.
 */
using Godot;

namespace TheMisinformant;

// manager to save settings of the game.
public partial class SettingsManager : Node2D
{
    /// <summary>
    /// Volume levels, filled by LoadSettings either from the file or from the defaults 0.5, 0.6 and
    /// 1.0.
    /// </summary>
    public float masterLvl, musicLvl, sfxLvl;
    public bool PlayTutorial = true;

    private const string SaveFilePath = "user://settings.cfg";

    public override void _Ready()
    {
        LoadSettings();
    }

    public void SaveSettings()
    {
        ConfigFile config = new ConfigFile();

        config.SetValue("Settings", "PlayTutorial", PlayTutorial);
        config.SetValue("Settings", "Master", masterLvl);
        config.SetValue("Settings", "Music", musicLvl);
        config.SetValue("Settings", "SFX", sfxLvl);

        config.Save(SaveFilePath);
        GD.Print("settings saved.");

        // Print all values for debugging
        foreach (string section in config.GetSections())
        {
            foreach (string key in config.GetSectionKeys(section))
            {
                GD.Print($"{section}.{key} = {config.GetValue(section, key)}");
            }
        }
    }

    public void LoadSettings()
    {
        // initializing the defaults settings, when cant load the previous file
        bool play = true;
        float mLvl = 0.5f;
        float msLvl = 0.6f;
        float sLvl = 1.0f;

        ConfigFile config = new ConfigFile();
        Error err = config.Load(SaveFilePath);

        if (err == Error.Ok)
        {
            // The casts expect each key to hold the type SaveSettings wrote for it.
            PlayTutorial = (bool)config.GetValue("Settings", "PlayTutorial");
            masterLvl = (float)config.GetValue("Settings", "Master");
            musicLvl = (float)config.GetValue("Settings", "Music");
            sfxLvl = (float)config.GetValue("Settings", "SFX");
        }
        else
        {
            // File wasn't found, saving the defaults
            PlayTutorial = play;
            masterLvl = mLvl;
            musicLvl = msLvl;
            sfxLvl = sLvl;

            // Saving here means the next launch finds the file and takes the branch that reads it.
            SaveSettings();
            GD.Print("Created new settings with defaults.");
        }
    }
}
