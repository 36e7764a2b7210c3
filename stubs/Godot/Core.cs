// Stand-in for GodotSharp's core value types (Variant, StringName, NodePath, Callable, Vector2,
// collections, attributes) and static helpers (GD, Mathf, Input, OS), headless.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Godot
{
    public enum Error { Ok = 0, Failed = 1, Unavailable = 2, FileNotFound = 7, FileCantOpen = 12, CantOpen = 19, CantCreate = 20, ParseError = 43 }

    public enum PropertyHint { None = 0, Range = 1, Enum = 2, File = 13, MultilineText = 18 }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute
    {
        /// <summary>
        /// Both arguments are dropped in this stub, whereas Godot's attribute keeps them as its
        /// Hint and HintString properties.
        /// </summary>
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
    }

    [AttributeUsage(AttributeTargets.Delegate)]
    public sealed class SignalAttribute : Attribute { }

    public sealed class StringName
    {
        private readonly string _name;
        public StringName() { _name = ""; }
        public StringName(string name) { _name = name ?? ""; }
        public bool IsEmpty => _name.Length == 0;
        public static implicit operator StringName(string from) => new StringName(from);
        public static implicit operator string(StringName from) => from?._name;
        public override string ToString() => _name;
        public override bool Equals(object obj) => obj is StringName s && s._name == _name;
        public override int GetHashCode() => _name.GetHashCode();
    }

    public sealed class NodePath
    {
        private readonly string _path;
        public NodePath(string path) { _path = path ?? ""; }
        public static implicit operator NodePath(string from) => new NodePath(from);
        public static implicit operator string(NodePath from) => from?._path;
        public override string ToString() => _path;
    }

    public struct Vector2 : IEquatable<Vector2>
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);
        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);
        public bool Equals(Vector2 o) => X == o.X && Y == o.Y;
        public override bool Equals(object obj) => obj is Vector2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);
    }

    public struct Rect2
    {
        public Vector2 Position, Size;
        public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }
    }

    /// <summary>A value of any engine type; holds the boxed value.</summary>
    public readonly struct Variant
    {
        private readonly object _obj;
        private Variant(object obj) { _obj = obj; }
        public object Obj => _obj;
        public static Variant From<T>(T from) => new Variant(from is Variant v ? v._obj : from);
        public T As<T>() => (T)As(typeof(T));

        public object As(Type type)
        {
            if (type == typeof(Variant)) return this;
            if (_obj == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(_obj)) return _obj;
            if (type == typeof(string)) return ToString();
            if (type == typeof(StringName)) return new StringName(_obj.ToString());
            if (type == typeof(NodePath)) return new NodePath(_obj.ToString());
            if (type.IsArray && _obj is IEnumerable items)
            {
                var list = items.Cast<object>().Select(o => From(o).As(type.GetElementType())).ToList();
                var array = System.Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
                return array;
            }
            if (type.IsPrimitive && (_obj is IConvertible))
            {
                if (type == typeof(bool) && _obj is string) return bool.Parse((string)_obj);
                if (type != typeof(bool) && (_obj is double || _obj is float))
                {
                    double d = Convert.ToDouble(_obj, CultureInfo.InvariantCulture);
                    if (type == typeof(float)) return (float)d;
                    if (type == typeof(double)) return d;
                    return Convert.ChangeType(Math.Truncate(d), type, CultureInfo.InvariantCulture);
                }
                return Convert.ChangeType(_obj, type, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException($"Cannot convert {_obj.GetType().Name} to {type.Name}");
        }

        public override string ToString() => _obj switch
        {
            null => "<null>",
            bool b => b ? "true" : "false",
            float f => f.ToString(CultureInfo.InvariantCulture),
            double d => d.ToString(CultureInfo.InvariantCulture),
            _ => _obj.ToString()
        };

        public override bool Equals(object obj) => obj is Variant v && Equals(v._obj, _obj);
        public override int GetHashCode() => _obj?.GetHashCode() ?? 0;

        public static implicit operator Variant(bool from) => new Variant(from);
        public static implicit operator Variant(int from) => new Variant((long)from);
        public static implicit operator Variant(long from) => new Variant(from);
        public static implicit operator Variant(float from) => new Variant((double)from);
        public static implicit operator Variant(double from) => new Variant(from);
        public static implicit operator Variant(string from) => new Variant(from);
        public static implicit operator Variant(StringName from) => new Variant(from);
        public static implicit operator Variant(NodePath from) => new Variant(from);
        public static implicit operator Variant(Vector2 from) => new Variant(from);
        public static implicit operator Variant(GodotObject from) => new Variant(from);
        public static implicit operator Variant(GodotObject[] from) => new Variant(from);
        public static implicit operator Variant(Collections.Array from) => new Variant(from);
        public static implicit operator Variant(Collections.Dictionary from) => new Variant(from);
        public static explicit operator bool(Variant from) => from.As<bool>();
        public static explicit operator int(Variant from) => from.As<int>();
        public static explicit operator long(Variant from) => from.As<long>();
        public static explicit operator float(Variant from) => from.As<float>();
        public static explicit operator double(Variant from) => from.As<double>();
        public static explicit operator string(Variant from) => from.As<string>();
        public static explicit operator StringName(Variant from) => from.As<StringName>();
        public static explicit operator Vector2(Variant from) => from.As<Vector2>();
        public static explicit operator GodotObject(Variant from) => from.As<GodotObject>();
        public static explicit operator Collections.Array(Variant from) => from.As<Collections.Array>();
        public static explicit operator Collections.Dictionary(Variant from) => from.As<Collections.Dictionary>();
    }

    /// <summary>A target object and a method name, or a delegate.</summary>
    public readonly struct Callable
    {
        public GodotObject Target { get; }
        public StringName Method { get; }
        public Delegate Delegate { get; }

        public Callable(GodotObject target, StringName method) { Target = target; Method = method; Delegate = null; }
        internal Callable(Delegate d) { Target = d.Target as GodotObject; Method = d.Method.Name; Delegate = d; }

        public static Callable From(Action action) => new Callable(action);
        public static Callable From<T0>(Action<T0> action) => new Callable(action);
        public static Callable From<T0, T1>(Action<T0, T1> action) => new Callable(action);

        internal bool IsAlive => Delegate != null ? !(Delegate.Target is GodotObject o) || !o.IsFreed : Target != null && !Target.IsFreed;

        public Variant Call(params Variant[] args)
        {
            if (Delegate is Action<Variant[]> raw) { raw(args); return default; }
            if (Delegate != null)
                return Variant.From(Delegate.DynamicInvoke(GodotObject.ConvertArgs(Delegate.GetType().GetMethod("Invoke"), args)));
            var method = GodotObject.FindMethod(Target.GetType(), Method, args.Length)
                ?? throw new MissingMethodException(Target.GetType().Name, Method);
            return Variant.From(method.Invoke(Target, GodotObject.ConvertArgs(method, args)));
        }

        public override bool Equals(object obj) => obj is Callable c && (Delegate != null
            ? Delegate.Equals(c.Delegate)
            : c.Delegate == null && ReferenceEquals(Target, c.Target) && Method.ToString() == c.Method.ToString());
        public override int GetHashCode() => Delegate?.GetHashCode() ?? HashCode.Combine(Target, Method.ToString());
    }

    public static class GD
    {
        private static readonly Dictionary<string, Resource> Cache = new();

        internal static void ClearCache() => Cache.Clear();

        private static string Join(object[] what) => string.Concat(what.Select(w => w is Variant v ? v.ToString() : w?.ToString() ?? "null"));
        public static void Print(string what) => Console.Out.WriteLine(what);
        public static void Print(params object[] what) => Console.Out.WriteLine(Join(what));
        public static void PrintErr(string what) => Console.Error.WriteLine(what);
        public static void PrintErr(params object[] what) => Console.Error.WriteLine(Join(what));

        public static T Load<T>(string path) where T : class
        {
            string key = ProjectSettings.LocalizePath(path);
            if (!Cache.TryGetValue(key, out var res))
            {
                // Only scenes in PackedScene.Files, and existing files asked for as a type that
                // Texture2D can be assigned to, can load in this stub. Every other path prints the
                // error and gives null, while Godot loads any resource type it can import.
                res = PackedScene.Files.TryGetValue(key, out var scene) ? scene
                    : System.IO.File.Exists(ProjectSettings.GlobalizePath(key)) && typeof(T).IsAssignableFrom(typeof(Texture2D)) ? new Texture2D(key) : null;
                if (res == null)
                {
                    PrintErr($"ERROR: Cannot open file '{key}'.");
                    return null;
                }
                Cache[key] = res;
            }
            return res as T;
        }
    }

    public static class Mathf
    {
        public static float DbToLinear(float db) => (float)Math.Exp(db * 0.11512925464970228);
        public static double DbToLinear(double db) => Math.Exp(db * 0.11512925464970228);
        public static float LinearToDb(float linear) => (float)(Math.Log(linear) * 8.685889638065037);
        public static double LinearToDb(double linear) => Math.Log(linear) * 8.685889638065037;
        public static float Round(float s) => MathF.Round(s);
        public static double Round(double s) => Math.Round(s);
        public static int RoundToInt(float s) => (int)MathF.Round(s);
        public static int RoundToInt(double s) => (int)Math.Round(s);
        public static int Min(int a, int b) => Math.Min(a, b);
    }

    public static class Input
    {
        /// <summary>
        /// Does nothing in this stub, whereas Godot vibrates the device on Android and iOS.
        /// </summary>
        public static void VibrateHandheld(int durationMs = 500, float amplitude = -1f) { }
    }

    public static class OS
    {
        // The host runs the game as an exported build does, not as the editor.
        public static bool HasFeature(string tagName) => tagName is "linux" or "linuxbsd" or "pc" or "template";
        /// <summary>
        /// Always "Linux" whatever the host, unlike Godot, which reports the system the game
        /// actually runs on.
        /// </summary>
        public static string GetName() => "Linux";
        public static Error ShellOpen(string uri)
        {
            // Only prints the URI and reports success in this stub, whereas Godot hands it to the
            // system's default handler.
            GD.Print($"OS.ShellOpen: {uri}");
            return Error.Ok;
        }
    }

    /// <summary>Maps res:// to src/ (or GODOT_RES_DIR) and user:// to a per-user folder (or GODOT_USER_DIR).</summary>
    public static class ProjectSettings
    {
        public static string ResDir = Environment.GetEnvironmentVariable("GODOT_RES_DIR");
        public static string UserDir = Environment.GetEnvironmentVariable("GODOT_USER_DIR")
            ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "godot", "app_userdata", "Game");

        public static string LocalizePath(string path) => path.Contains("://") ? path : "res://" + path.TrimStart('/');

        public static string GlobalizePath(string path)
        {
            path = LocalizePath(path);
            if (path.StartsWith("res://")) return System.IO.Path.Combine(ResDir ?? ".", path.Substring(6));
            if (path.StartsWith("user://"))
            {
                System.IO.Directory.CreateDirectory(UserDir);
                return System.IO.Path.Combine(UserDir, path.Substring(7));
            }
            return path;
        }
    }
}

namespace Godot.Collections
{
    public sealed class Array : IEnumerable<Variant>
    {
        private readonly List<Variant> _items = new();
        public Array() { }
        public Array(IEnumerable<Variant> items) { _items.AddRange(items); }
        public int Count => _items.Count;
        public Variant this[int index] { get => _items[index]; set => _items[index] = value; }
        public void Add(Variant item) => _items.Add(item);
        public IEnumerator<Variant> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Dictionary : IEnumerable<KeyValuePair<Variant, Variant>>
    {
        private readonly Dictionary<Variant, Variant> _items = new();
        public int Count => _items.Count;
        public Variant this[Variant key]
        {
            get => _items.TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"The given key '{key}' was not present in the dictionary.");
            set => _items[key] = value;
        }
        public bool ContainsKey(Variant key) => _items.ContainsKey(key);
        public IEnumerator<KeyValuePair<Variant, Variant>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
