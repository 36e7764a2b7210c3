/*
 * Subclasses Godot's CheckBox: once ready, checking it prints a message and starts a music track
 * through the shared AudioController; unchecking only prints.
 */
using Godot;

public partial class CheckBox : Godot.CheckBox
{
    public override void _Ready()
    {
        // Connect the Checkbox signal
        this.Toggled += OnCheckboxToggled;
    }

    private void OnCheckboxToggled(bool buttonPressed)
    {
        if (buttonPressed)
        {
            GD.Print("Checkbox is checked!");
            AudioController.Instance.PlayMusic("TestMusic");
        }
        else
        {
            GD.Print("Checkbox is unchecked.");
        
        }
    }
}
