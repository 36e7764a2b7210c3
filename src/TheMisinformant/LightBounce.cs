using Godot;

namespace TheMisinformant;

public partial class LightBounce : PointLight2D
{
	// | ! Variables ! |
	// Essentials
	[Export] public float _scaleXFrom;
	[Export] public float _scaleXTo;
	[Export] public float _scaleYFrom;
	[Export] public float _scaleYTo;
	[Export] public float _energyFrom;
	[Export] public float _energyTo;
	/// <summary>
	/// Duration in seconds of each tweened step, shared by scale and energy.
	/// </summary>
	[Export] public float _time;

	// | ! Methods ! |
	// Default
	// Called when the node enters the scene tree for the first time.
	public override void _Ready() {
		// Debug print
		GD.Print("LightBounce is ready.");
		// The tween is created on this node, so it is freed with the node rather than outliving
		// it.
		AnimateBounce();
	}

	// Private
	// Bouncing animation
	private void AnimateBounce() {
		// Create tween
		Tween tween = CreateTween();
		
		// Loop forever
		tween.SetLoops();
		
		// Start moving tween: scale and energy move together in each step
		Tween parallelTween = tween.SetParallel();
		// SetLoops with no count repeats forever; Sine with InOut eases both ends of each step so
		// the pulse has no sharp turns.
		parallelTween
			.TweenProperty(this, "scale", new Vector2(_scaleXFrom, _scaleYFrom), _time)
			.SetTrans(Tween.TransitionType.Sine)
			.SetEase(Tween.EaseType.InOut);
		parallelTween
			.TweenProperty(this, "energy", _energyFrom, _time)
			.SetTrans(Tween.TransitionType.Sine)
			.SetEase(Tween.EaseType.InOut);
		
		// Continue with next thingies
		Tween parallelTween2 = tween.Chain();
		parallelTween2
			.TweenProperty(this, "scale", new Vector2(_scaleXTo, _scaleYTo), _time)
			.SetTrans(Tween.TransitionType.Sine)
			.SetEase(Tween.EaseType.InOut);
		parallelTween2
			.TweenProperty(this, "energy", _energyTo, _time)
			.SetTrans(Tween.TransitionType.Sine)
			.SetEase(Tween.EaseType.InOut);
	}
}
