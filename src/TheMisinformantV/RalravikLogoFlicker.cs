/*
 * Plays the "Flicker" animation at random intervals. After startTimer is called, each timeout
 * plays the animation and rearms the timer with a new random delay.
 */
using Godot;
using System;

namespace TheMisinformantV;
/// <summary>
/// This script is used to make the animation flicker appear itself randomly
/// </summary>
public partial class RalravikLogoFlicker : TextureRect
{
    private Random random = new Random();
    [Export] public AnimationPlayer _ani;
    [Export] public Timer timer;

    public void startTimer()
    {
        SetRandomTimer();
        timer.Timeout += OnTimerTimeout;
    }

    private void SetRandomTimer()
    {
        // NextDouble is in [0, 1), so the delay falls between 2 and just under 10 seconds; for
        // example, 0.5 gives 6 seconds.
        timer.WaitTime = random.NextDouble() * 8f + 2f;
        timer.Start();
    }

    private void OnTimerTimeout()
    {
        _ani.Play("Flicker");
        SetRandomTimer();
    }
}
