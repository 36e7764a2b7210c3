/*
 * Starts a random wait of two to ten seconds; each time it ends, the flicker animation plays and a
 * new random wait is started.
 */
using Godot;
using System;

namespace TheMisinformant
{
    public partial class LogoFlicker : TextureRect
    {
        [Export]  public AnimationPlayer _ani;
        [Export]  public Godot.Timer timer;
        private Random random = new Random();

        public void startTimer()
        {
            SetRandomTimer();
            timer.Timeout += OnTimerTimeout;
        }

        private void SetRandomTimer()
        {
            // NextDouble returns a value in [0, 1), so the wait falls in [2, 10) seconds; for
            // example, 0.5 gives 6.
            timer.WaitTime = random.NextDouble() * 8 + 2;
            timer.Start();
        }

		private void OnTimerTimeout()
        {
            _ani.Play("Flicker");
            SetRandomTimer();
        }

    }
}
