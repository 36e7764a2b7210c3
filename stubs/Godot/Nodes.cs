// Stand-in for Godot's built-in node classes (canvas items, controls, buttons, ranges, line edits,
// timers, animation players, audio players), tweens and the audio server, headless.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Godot
{
    public partial class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;

        public Vector2 ParentGlobal => GetParent() switch
        {
            Node2D n => n.GlobalPosition,
            Control c => c.GlobalPosition,
            _ => new Vector2(0, 0)
        };
    }

    public partial class Node2D : CanvasItem
    {
        public Vector2 Position { get; set; }
        public Vector2 Scale { get; set; } = new Vector2(1, 1);
        /// <summary>
        /// Adds only the parent's global position to Position; Godot builds it from the full global
        /// transform, so a parent's rotation and scale, which count there, are ignored here.
        /// </summary>
        public Vector2 GlobalPosition { get => ParentGlobal + Position; set => Position = value - ParentGlobal; }
    }

    public partial class Sprite2D : Node2D
    {
        public Texture2D Texture { get; set; }
    }

    public partial class Light2D : Node2D
    {
        public float Energy { get; set; } = 1f;
    }

    public partial class PointLight2D : Light2D { }

    public partial class CanvasLayer : Node
    {
        public bool Visible { get; set; } = true;
    }

    public partial class Control : CanvasItem
    {
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        public Vector2 GlobalPosition { get => ParentGlobal + Position; set => Position = value - ParentGlobal; }
        /// <summary>
        /// This does nothing here, while Godot moves keyboard focus to the control.
        /// </summary>
        public void GrabFocus() { }
    }

    public partial class TextureRect : Control
    {
        public Texture2D Texture { get; set; }
    }

    public partial class Container : Control { }
    public partial class BoxContainer : Container { }
    public partial class HBoxContainer : BoxContainer { }
    public partial class VBoxContainer : BoxContainer { }

    public partial class Label : Control
    {
        public string Text { get; set; } = "";
    }

    public partial class RichTextLabel : Control
    {
        public string Text { get; set; } = "";
        public bool BbcodeEnabled { get; set; }
    }

    public partial class BaseButton : Control
    {
        public delegate void ToggledEventHandler(bool toggledOn);

        private bool _pressed;
        public bool Disabled { get; set; }
        public bool ToggleMode { get; set; }

        /// <summary>Setting it on a toggle button emits toggled when it changes, as Godot does.</summary>
        public bool ButtonPressed
        {
            get => _pressed;
            set
            {
                if (_pressed == value) return;
                // The value is stored even when ToggleMode is off, unlike Godot, where setting the
                // pressed state of a button that is not a toggle has no effect.
                _pressed = value;
                if (ToggleMode) EmitSignal("toggled", value);
            }
        }

        public event Action Pressed { add => Connect("pressed", Callable.From(value)); remove => Disconnect("pressed", Callable.From(value)); }
        public event ToggledEventHandler Toggled { add => Connect("toggled", new Callable(value)); remove => Disconnect("toggled", new Callable(value)); }
    }

    public partial class Button : BaseButton
    {
        public string Text { get; set; } = "";
    }

    public partial class CheckBox : Button
    {
        public CheckBox() { ToggleMode = true; }
    }

    public partial class Range : Control
    {
        public delegate void ValueChangedEventHandler(double value);

        private double _value;
        /// <summary>
        /// Setting MinValue or MaxValue here leaves Value as it is, while Godot applies the value
        /// again so that it is clamped into the new range.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; } = 100;
        public double Step { get; set; } = 1;

        /// <summary>Clamped and snapped to Step; value_changed is emitted only when it changes.</summary>
        public double Value
        {
            get => _value;
            set
            {
                if (Step > 0) value = Math.Round((value - MinValue) / Step) * Step + MinValue;
                value = Math.Clamp(value, MinValue, MaxValue);
                if (value == _value) return;
                _value = value;
                EmitSignal("value_changed", value);
            }
        }

        public event ValueChangedEventHandler ValueChanged { add => Connect("value_changed", new Callable(value)); remove => Disconnect("value_changed", new Callable(value)); }
    }

    public partial class Slider : Range { }
    public partial class HSlider : Slider { }

    public partial class LineEdit : Control
    {
        public delegate void TextChangedEventHandler(string newText);
        public delegate void TextSubmittedEventHandler(string newText);

        private string _text = "";
        private int _maxLength;
        public string Text { get => _text; set => _text = _maxLength > 0 && value.Length > _maxLength ? value.Substring(0, _maxLength) : value; }
        public int MaxLength { get => _maxLength; set { _maxLength = value; Text = _text; } }

        public event TextChangedEventHandler TextChanged { add => Connect("text_changed", new Callable(value)); remove => Disconnect("text_changed", new Callable(value)); }
        public event TextSubmittedEventHandler TextSubmitted { add => Connect("text_submitted", new Callable(value)); remove => Disconnect("text_submitted", new Callable(value)); }
    }

    public partial class Timer : Node
    {
        private bool _active;
        public double WaitTime { get; set; } = 1.0;
        public bool OneShot { get; set; }
        public double TimeLeft { get; private set; }

        public event Action Timeout { add => Connect("timeout", Callable.From(value)); remove => Disconnect("timeout", Callable.From(value)); }

        public void Start(double timeSec = -1)
        {
            if (timeSec > 0) WaitTime = timeSec;
            TimeLeft = WaitTime;
            _active = true;
        }

        public void Stop()
        {
            _active = false;
            TimeLeft = 0;
        }

        public bool IsStopped() => !_active;

        internal override void EngineProcess(double delta)
        {
            if (!_active) return;
            TimeLeft -= delta;
            if (TimeLeft > 0) return;
            if (OneShot) Stop();
            else TimeLeft += WaitTime;
            EmitSignal("timeout");
        }
    }

    public partial class AnimationMixer : Node
    {
        public delegate void AnimationFinishedEventHandler(StringName animName);

        public event AnimationFinishedEventHandler AnimationFinished { add => Connect("animation_finished", new Callable(value)); remove => Disconnect("animation_finished", new Callable(value)); }
    }

    /// <summary>No animation is authored: every name plays for one second.</summary>
    public partial class AnimationPlayer : AnimationMixer
    {
        public const double Length = 1.0;
        private bool _playing;
        private double _position, _speed = 1;

        public string AssignedAnimation { get; private set; } = "";
        public string CurrentAnimation => _playing ? AssignedAnimation : "";
        public bool IsPlaying() => _playing;

        public void Play(StringName name = null, double customBlend = -1, float customSpeed = 1f, bool fromEnd = false)
        {
            // Any name is accepted, unlike Godot, which reports an error and plays nothing for a
            // name its libraries lack.
            string n = string.IsNullOrEmpty(name) ? AssignedAnimation : (string)name;
            if (n != AssignedAnimation) _position = fromEnd ? Length : 0;
            else if (fromEnd && _position <= 0) _position = Length;
            else if (!fromEnd && _position >= Length) _position = 0;
            else if (_playing && (_speed > 0) != fromEnd) return;
            AssignedAnimation = n;
            // customSpeed and customBlend are ignored, so speed is only 1 or -1, where Godot
            // scales playback by customSpeed.
            _speed = fromEnd ? -1 : 1;
            _playing = true;
        }

        public void PlayBackwards(StringName name = null, double customBlend = -1) => Play(name, customBlend, -1f, true);

        public void Stop(bool keepState = false)
        {
            _playing = false;
            _position = 0;
        }

        internal override void EngineProcess(double delta)
        {
            if (!_playing) return;
            _position += _speed * delta;
            if (_position > 0 && _position < Length) return;
            _position = Math.Clamp(_position, 0, Length);
            _playing = false;
            EmitSignal("animation_finished", (StringName)AssignedAnimation);
        }
    }

    /// <summary>No streams are loaded: a sound plays for one second, then finished is emitted.</summary>
    public partial class AudioStreamPlayer : Node
    {
        private double _position;
        public bool Playing { get; private set; }
        public StringName Bus { get; set; } = "Master";
        /// <summary>
        /// Bus and VolumeDb are only stored; Godot routes and attenuates the sound by them.
        /// </summary>
        public float VolumeDb { get; set; }

        public event Action Finished { add => Connect("finished", Callable.From(value)); remove => Disconnect("finished", Callable.From(value)); }

        public void Play(float fromPosition = 0f)
        {
            _position = fromPosition;
            Playing = true;
        }

        public void Stop() => Playing = false;

        internal override void EngineProcess(double delta)
        {
            if (!Playing) return;
            _position += delta;
            if (_position < 1.0) return;
            Playing = false;
            EmitSignal("finished");
        }
    }

    public partial class Tweener : GodotObject { }

    public partial class PropertyTweener : Tweener
    {
        internal GodotObject Target;
        internal string Property;
        internal Variant Initial, Final;
        internal double Duration;
        internal bool Started;
        internal Tween.TransitionType Trans;

        public PropertyTweener SetTrans(Tween.TransitionType trans) { Trans = trans; return this; }
        /// <summary>
        /// The ease is ignored, while Godot applies it; here only TransitionType.Sine changes the
        /// curve, as an in-out sine, and every other transition runs linearly, unlike Godot.
        /// </summary>
        public PropertyTweener SetEase(Tween.EaseType ease) => this;

        internal System.Reflection.PropertyInfo Info => Target.GetType().GetProperty(Pascal(Property));

        internal void Apply(double elapsed)
        {
            if (!Started)
            {
                Started = true;
                Initial = Variant.From(Info.GetValue(Target));
            }
            double t = Duration <= 0 ? 1 : Math.Min(elapsed / Duration, 1);
            if (Trans == Tween.TransitionType.Sine) t = -(Math.Cos(Math.PI * t) - 1) / 2;
            // Only Vector2 and values convertible to double are interpolated; Godot also tweens
            // other Variant types such as Color.
            object value = Initial.Obj is Vector2 a
                ? a + ((Vector2)Final - a) * (float)t
                : Convert.ToDouble(Initial.Obj) + ((double)Final - Convert.ToDouble(Initial.Obj)) * t;
            Info.SetValue(Target, Variant.From(value).As(Info.PropertyType));
        }
    }

    /// <summary>Steps in sequence; Parallel() joins the next step to the previous one, SetParallel() every next one until
    /// Chain(); starts on the next frame.</summary>
    public partial class Tween : GodotObject
    {
        public enum TransitionType { Linear, Sine, Quint, Quart, Quad, Expo, Elastic, Cubic, Circ, Bounce, Back, Spring }
        public enum EaseType { In, Out, InOut, OutIn }

        internal Node Bound;
        private readonly List<List<PropertyTweener>> _steps = new();
        private bool _valid = true, _started, _parallel, _defaultParallel;
        private int _loops = 1, _loopsDone, _current;
        private double _elapsed;

        public bool IsValid() => _valid;
        public void Kill() => _valid = false;
        public Tween SetLoops(int loops = 0) { _loops = loops; return this; }
        public Tween Parallel() { _parallel = true; return this; }
        public Tween SetParallel(bool parallel = true) { _parallel = _defaultParallel = parallel; return this; }
        public Tween Chain() { _parallel = false; return this; }

        public PropertyTweener TweenProperty(GodotObject @object, NodePath property, Variant finalVal, double duration)
        {
            if (!_valid)
            {
                GD.PrintErr("ERROR: Tween invalid. Either finished or created outside scene tree.");
                return null;
            }
            var tweener = new PropertyTweener { Target = @object, Property = property, Final = finalVal, Duration = duration };
            if (_parallel && _steps.Count > 0) _steps[^1].Add(tweener);
            else _steps.Add(new List<PropertyTweener> { tweener });
            _parallel = _defaultParallel;
            return tweener;
        }

        /// <summary>One frame; false once the tween is done or dropped.</summary>
        internal bool Advance(double delta)
        {
            if (!_valid || (Bound != null && Bound.IsFreed)) return false;
            if (Bound != null && !Bound.IsInsideTree()) return true;
            if (!_started)
            {
                _started = true;
                if (_steps.Count == 0)
                {
                    GD.PrintErr("ERROR: Tween without commands, aborting.");
                    _valid = false;
                    return false;
                }
            }
            _elapsed += delta;
            var step = _steps[_current];
            foreach (var tweener in step) tweener.Apply(_elapsed);
            if (_elapsed < step.Max(t => t.Duration)) return true;
            _elapsed = 0;
            if (++_current < _steps.Count) return true;
            _current = 0;
            foreach (var tweener in _steps.SelectMany(s => s)) tweener.Started = false;
            if (_loops <= 0 || ++_loopsDone < _loops) return true;
            _valid = false;
            // Only finished is emitted; Godot's step_finished and loop_finished never fire here.
            EmitSignal("finished");
            return false;
        }
    }

    /// <summary>Bus 0 "Master" and the buses of res://default_bus_layout.tres.</summary>
    public static class AudioServer
    {
        private static List<(string name, float db)> _buses;

        internal static void Reset() => _buses = null;

        private static List<(string name, float db)> Buses
        {
            get
            {
                if (_buses != null) return _buses;
                _buses = new() { ("Master", 0f) };
                string path = ProjectSettings.GlobalizePath("res://default_bus_layout.tres");
                if (!System.IO.File.Exists(path)) return _buses;
                var text = System.IO.File.ReadAllText(path);
                foreach (Match m in Regex.Matches(text, @"bus/(\d+)/name = &?""([^""]*)"""))
                {
                    int index = int.Parse(m.Groups[1].Value);
                    while (_buses.Count <= index) _buses.Add(("", 0f));
                    var db = Regex.Match(text, $@"bus/{index}/volume_db = (-?[\d.e+-]+)");
                    _buses[index] = (m.Groups[2].Value, db.Success ? float.Parse(db.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) : 0f);
                }
                return _buses;
            }
        }

        public static int BusCount => Buses.Count;
        /// <summary>
        /// An index out of range throws here, while Godot prints an error and returns an empty
        /// name.
        /// </summary>
        public static string GetBusName(int busIdx) => Buses[busIdx].name;
        public static int GetBusIndex(StringName busName) => Buses.FindIndex(b => b.name == busName);

        private static bool InRange(int busIdx)
        {
            if (busIdx >= 0 && busIdx < Buses.Count) return true;
            GD.PrintErr($"ERROR: Index p_bus = {busIdx} is out of bounds (buses.size() = {Buses.Count}).");
            return false;
        }

        public static float GetBusVolumeDb(int busIdx) => InRange(busIdx) ? Buses[busIdx].db : 0f;

        public static void SetBusVolumeDb(int busIdx, float volumeDb)
        {
            if (InRange(busIdx)) Buses[busIdx] = (Buses[busIdx].name, volumeDb);
        }
    }
}
