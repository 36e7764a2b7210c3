using Godot;
using System;

namespace TheMisinformant
{
    public partial class StampAni : Node2D
    {
        [Export]
        public PackedScene[] stamps; // Assign stamp versions in Inspector

        [Export]
        public Sprite2D _stamper; // Reference to the Stamper

        [Export]
        public AnimationPlayer _ani; // Reference to AnimationPlayer

        private PackedScene _selectedStamp; // Store selected stamp

        private Node2D _newspaper; // Store reference to the newspaper instance

        // Function to set the stamp index
        public void SetStamp(int stampIndex)
        {
            // Rejects out-of-range indices and keeps the previous choice instead of clearing it.
            if (stampIndex < 0 || stampIndex >= stamps.Length)
            {
                GD.PrintErr("Invalid stamp index!");
                return;
            }

            _selectedStamp = stamps[stampIndex];
        }

        // Function to set the newspaper instance
        public void SetNewspaper(Node2D newspaperInstance)
        {
            _newspaper = newspaperInstance;
        }

        // Function to spawn the stamp
        public void SpawnStamp()
        {
            // Falls back to the first design and remembers it, so later calls reuse index 0 until
            // SetStamp picks another.
            if (_selectedStamp == null)
            {
                _selectedStamp = stamps[0];
                GD.PrintErr("No stamp selected before animation, using index 0");
            }

            // The stamp is parented to the newspaper so it moves and is freed with that page.
            if (_newspaper != null)
            {
                // Instantiate the selected stamp
                Node2D stampInstance = (Node2D)_selectedStamp.Instantiate();

                // Add the stamp as a child of the newspaper
                _newspaper.AddChild(stampInstance);

                // Position the stamp on top of the stamper
                stampInstance.GlobalPosition = _stamper.GlobalPosition;
            }
            else
            {
                GD.PrintErr("Newspaper instance not set!");
            }
        }

        // Function to animate stamp
        public async void StartStampAni()
        {
            if (_ani != null)
            {
                _ani.Play("Stamp_Ani");
                // Waits 0.7 seconds after starting the animation so the sound lands on the stamp's
                // impact frame; the call returns to its caller right away because the method is
                // async void.
                await ToSignal(GetTree().CreateTimer(0.7f), "timeout");
                AudioController.Instance.PlayFX("Stamp");
            }
            else
            {
                GD.PrintErr("AnimationPlayer not assigned!");
            }
        }
    }
}
