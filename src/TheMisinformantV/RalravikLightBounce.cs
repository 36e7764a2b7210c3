/*
 * Makes the ceiling light pulse endlessly as soon as it enters the scene tree. A single looping
 * tween moves its scale and energy toward the From values, then toward the To values, easing each
 * move with a sine curve.
 */
using Godot;
namespace TheMisinformantV;
 /// <summary>
 /// This script is used to make the PointLight2D S node scale in x and y axis for the main section ceilinglight
 /// </summary>
 public partial class RalravikLightBounce : PointLight2D
 {
    /// <summary>
    /// The From and To fields are the two target sets for scale and energy, and _time is the length
    /// in seconds of each eased move.
    /// </summary>
    [Export] public float _scaleXFrom;
    [Export] public float _scaleXTo;
    [Export] public float _scaleYFrom;
    [Export] public float _scaleYTo;
    [Export] public float _energyFrom;
    [Export] public float _energyTo;
    [Export] public float _time;
    public override void _Ready()
    {
        AnimateBounce();
    }
    private void AnimateBounce()
    {
        // SetLoops(0) makes the Godot tween repeat forever, so the pulse keeps going until the
        // node leaves the tree.
        Tween tween = CreateTween().SetLoops(0);
        // Scale and energy move together in each step; Chain starts the second step after the first.
        Tween parallel1 = tween.SetParallel();
        // Scale is set as one Vector2 built from the separate X and Y exports, so the two axes can
        // stretch by different amounts.
        parallel1.TweenProperty(this, "scale", new Vector2(_scaleXFrom,_scaleYFrom), _time)
        .SetTrans(Tween.TransitionType.Sine)
        .SetEase(Tween.EaseType.InOut);
        parallel1.TweenProperty(this, "energy", _energyFrom, _time)
        .SetTrans(Tween.TransitionType.Sine)
        .SetEase(Tween.EaseType.InOut);
        Tween parallel2 = tween.Chain();
        parallel2.TweenProperty(this, "scale", new Vector2(_scaleXTo,_scaleYTo), _time)
        .SetTrans(Tween.TransitionType.Sine)
        .SetEase(Tween.EaseType.InOut);
        parallel2.TweenProperty(this, "energy", _energyTo, _time)
        .SetTrans(Tween.TransitionType.Sine)
        .SetEase(Tween.EaseType.InOut);
    }
 }
