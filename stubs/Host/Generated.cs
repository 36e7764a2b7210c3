// Stand-in for what Godot's source generators write for the game: GameScene's [Signal] events
// and SignalName.
using System;
using Godot;

namespace TheMisinformant
{
    public partial class GameScene
    {
        /// <summary>
        /// Only these three names are declared, and the class derives from no base SignalName,
        /// unlike Godot's generated one, which also exposes inherited signal names.
        /// </summary>
        public class SignalName
        {
            public static readonly StringName NewspaperDownCompleteReport = "NewspaperDownCompleteReport";
            public static readonly StringName NewspaperDownCompleteLoss = "NewspaperDownCompleteLoss";
            public static readonly StringName NewspaperDownCompleteVictory = "NewspaperDownCompleteVictory";
        }

        public event NewspaperDownCompleteReportEventHandler NewspaperDownCompleteReport
        {
            add => Connect(SignalName.NewspaperDownCompleteReport, new Callable(value));
            remove => Disconnect(SignalName.NewspaperDownCompleteReport, new Callable(value));
        }

        public event NewspaperDownCompleteLossEventHandler NewspaperDownCompleteLoss
        {
            add => Connect(SignalName.NewspaperDownCompleteLoss, new Callable(value));
            remove => Disconnect(SignalName.NewspaperDownCompleteLoss, new Callable(value));
        }

        public event NewspaperDownCompleteVictoryEventHandler NewspaperDownCompleteVictory
        {
            add => Connect(SignalName.NewspaperDownCompleteVictory, new Callable(value));
            remove => Disconnect(SignalName.NewspaperDownCompleteVictory, new Callable(value));
        }
    }
}
