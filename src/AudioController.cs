using Godot;

public partial class AudioController : Node2D
{
    public static AudioController Instance { get; private set; }

    [Export]
    public bool Mute { get; set; } = false;

    private string songName = " ";
    private string ambiencePlaying = " ";


    public override void _Ready()
    {
        Instance = this;
    }


    // Music playing/stopping
    public void PlayMusic(string input)
    {

        // "Stop" is a reserved input, so no song or ambience node may be named "Stop".
        if (input != "Stop")
        {
            if (input == "MenuMusic")
            {
                GetNode<AnimationPlayer>("AnimationPlayerMenuMusic").Play("MenuMusic_in");
            }
            if (input == "GameMusic")
            {
                GetNode<AnimationPlayer>("AnimationPlayerGameMusic").Play("GameMusic_in");
            }
            if (input == "WinMusic")
            {
                GetNode<AnimationPlayer>("AnimationPlayerWinMusic").Play("WinMusic_in");
            }
            // Remembered so a later "Stop" knows which fade-out to play; an unknown name has no
            // fade-out, so it is not stored and the song that is playing can still be stopped.
            if (input == "MenuMusic" || input == "GameMusic" || input == "WinMusic")
            {
                songName = input;
            }
        }

        // " " marks that nothing has played yet, so "Stop" before any song does nothing.
        if (input == "Stop" && songName != " ")
        {
            if (songName == "MenuMusic")
            {
                GetNode<AnimationPlayer>("AnimationPlayerMenuMusic").Play("MenuMusic_out");

            }
            if (songName == "GameMusic")
            {
                GetNode<AnimationPlayer>("AnimationPlayerGameMusic").Play("GameMusic_out");

            }
            if (songName == "WinMusic")
            {
                GetNode<AnimationPlayer>("AnimationPlayerWinMusic").Play("WinMusic_out");
            }
        }
    }


    public void PlayAmbience(string input)
    {
        if (input != "Stop")
        {
            ambiencePlaying = input;
            // The input is used as a child node path, so it must name an AudioStreamPlayer under
            // this node.
            GetNode<AudioStreamPlayer>(ambiencePlaying).Play(0.0f);
        }

        // Only loss and win ambience have fade-outs; stopping any other ambience leaves it
        // playing.
        if (input == "Stop" && ambiencePlaying != " ")
        {
            if (ambiencePlaying == "LossAmbience")
            {
                GetNode<AnimationPlayer>("AnimationPlayerLossAmb").Play("LossAmb_out");
            }
            if (ambiencePlaying == "WinAmbience")
            {
                GetNode<AnimationPlayer>("AnimationPlayerWinAmb").Play("WinAmb_out");
            }
        }
    }


    // Other SFX
    public void PlayButton()
    {
        GetNode<AudioStreamPlayer>("Button").Play(0.0f);
    }

    public void PlayPaper1()
    {
        GetNode<AudioStreamPlayer>("Paper1").Play(0.0f);
    }

    public void PlayLamp()
    {
        GetNode<AudioStreamPlayer>("Lamp").Play(0.0f);
    }
    public void PlayFX(string input)
    {
        // Play(0.0f) restarts from the beginning even if the sound is already playing.
        GetNode<AudioStreamPlayer>(input).Play(0.0f);
    }
}
