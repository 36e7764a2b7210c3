/*
 * Places a stamp scene on a newspaper node at the stamper sprite's global position. SetStamp
 * chooses the scene. setNewspaper must be called first, because SpawnStamp adds the new instance
 * as the newspaper's child.
 */
using Godot;

namespace TheMisinformantV;

public partial class RalravikStampAni : Node2D
{
    [Export]
    public PackedScene[] Stamps;

    [Export]
    public Sprite2D _stamper;

    [Export]
    public AnimationPlayer _ani;

    

    private PackedScene _selectedStamp;
    // you need to manually connect this when it is created
    private Node2D _newspaper;

    public void SetStamp(int stampIndex)
    {
        // An out-of-range index keeps the previous selection.
        if (stampIndex >= 0 && stampIndex < Stamps.Length)
        {
            _selectedStamp = Stamps[stampIndex];
        }
        else
        {
            GD.PrintErr("Invalid stamp index!");
        }
    }

    public void setNewspaper(Node2D newspaperInstance)
    {
        _newspaper = newspaperInstance;
    }



    public void SpawnStamp(){
		if(_selectedStamp == null){
            // The fallback stays selected for later calls.
            _selectedStamp = Stamps[0];
            GD.PrintErr("No stamp selected before animation, using index 0");
		}

        Node2D instance = (Node2D)_selectedStamp.Instantiate();

        _newspaper.AddChild(instance);

        // Set after AddChild, so the newspaper's transform is applied.
        instance.GlobalPosition = _stamper.GlobalPosition;


	}

    public void StartStampAni(){
       _ani.Play("Stamp_Ani");
    }



}
