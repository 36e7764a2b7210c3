// Stand-in for GodotSharp's GodotObject: signals (one table per object, keyed by the engine's
// signal name), ToSignal awaiters, deferred calls and Set, headless.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]

namespace Godot
{
    public class GodotObject : IDisposable
    {
        public enum ConnectFlags { Deferred = 1, Persist = 2, OneShot = 4, ReferenceCounted = 8 }

        private static ulong _nextId = 1;
        private readonly ulong _id = _nextId++;
        private readonly Dictionary<string, List<(Callable callable, uint flags)>> _signals = new();

        internal bool IsFreed { get; set; }

        public ulong GetInstanceId() => _id;

        public static bool IsInstanceValid(GodotObject instance) => instance != null && !instance.IsFreed;

        /// <summary>
        /// Does nothing in this stub, unlike GodotSharp, where Dispose releases the object's native
        /// handle.
        /// </summary>
        public void Dispose() { }

        public Error Connect(StringName signal, Callable callable, uint flags = 0)
        {
            // Any signal name is accepted here and gets its connection list on first use, whereas
            // Godot refuses to connect a signal that the object does not declare.
            if (!_signals.TryGetValue(signal, out var list)) _signals[signal] = list = new();
            // A delegate (a C# event's +=) gets a connection of its own each time, as Godot's
            // managed callables do; an object and method name is connected once.
            if (callable.Delegate == null && list.Any(c => c.callable.Equals(callable)))
            {
                // The wording follows Godot's message, but Godot returns ERR_INVALID_PARAMETER for
                // a duplicate connection, not Failed.
                GD.PrintErr($"ERROR: Signal '{signal}' is already connected to the given callable '{callable.Method}'.");
                return Error.Failed;
            }
            list.Add((callable, flags));
            return Error.Ok;
        }

        public void Disconnect(StringName signal, Callable callable)
        {
            int index = _signals.TryGetValue(signal, out var list) ? list.FindIndex(c => c.callable.Equals(callable)) : -1;
            if (index >= 0) list.RemoveAt(index);
            else
                GD.PrintErr($"ERROR: Attempt to disconnect a nonexistent connection from '{signal}'.");
        }

        public bool IsConnected(StringName signal, Callable callable) =>
            _signals.TryGetValue(signal, out var list) && list.Any(c => c.callable.Equals(callable));

        /// <summary>Calls the connections that stood when the emission began.</summary>
        public Error EmitSignal(StringName signal, params Variant[] args)
        {
            if (!_signals.TryGetValue(signal, out var list)) return Error.Unavailable;
            foreach (var (callable, flags) in list.ToArray())
            {
                if ((flags & (uint)ConnectFlags.OneShot) != 0) list.Remove((callable, flags));
                if (!callable.IsAlive) continue;
                if ((flags & (uint)ConnectFlags.Deferred) != 0) SceneTree.Instance?.Defer(() => callable.Call(args));
                else Engine.Guard(() => callable.Call(args));
            }
            return Error.Ok;
        }

        public SignalAwaiter ToSignal(GodotObject source, StringName signal) => new SignalAwaiter(source, signal);

        public void CallDeferred(StringName method, params Variant[] args)
        {
            var callable = new Callable(this, method);
            SceneTree.Instance?.Defer(() => callable.Call(args));
        }

        public Variant Call(StringName method, params Variant[] args) => new Callable(this, method).Call(args);

        /// <summary>Sets a field or property by its script or engine name, public or private, as a scene file does.</summary>
        public void Set(StringName property, Variant value)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var type in Ancestry(GetType()))
            {
                foreach (var name in new[] { property.ToString(), Pascal(property) })
                {
                    if (type.GetField(name, flags | BindingFlags.DeclaredOnly) is FieldInfo f) { f.SetValue(this, value.As(f.FieldType)); return; }
                    if (type.GetProperty(name, flags | BindingFlags.DeclaredOnly) is PropertyInfo p && p.CanWrite) { p.SetValue(this, value.As(p.PropertyType)); return; }
                }
            }
            GD.PrintErr($"ERROR: {GetType().Name} has no property '{property}'.");
        }

        internal static IEnumerable<Type> Ancestry(Type type)
        {
            for (; type != null; type = type.BaseType) yield return type;
        }

        internal static string Pascal(string snake) =>
            string.Concat(snake.Split('_').Where(s => s.Length > 0).Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1)));

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (var t in Ancestry(type))
                foreach (var n in new[] { name, Pascal(name) })
                {
                    var m = t.GetMethods(flags | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == n
                        && m.GetParameters().Count(p => !p.HasDefaultValue) <= argCount);
                    if (m != null) return m;
                }
            return null;
        }

        internal static object[] ConvertArgs(MethodInfo method, Variant[] args)
        {
            var ps = method.GetParameters();
            var result = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                result[i] = i < args.Length ? args[i].As(ps[i].ParameterType) : ps[i].DefaultValue;
            return result;
        }
    }

    /// <summary>Awaits the next emission of a signal; continues on the game thread inside a frame.</summary>
    public sealed class SignalAwaiter : INotifyCompletion
    {
        private Action _continuation;
        private Variant[] _result;
        public bool IsCompleted { get; private set; }

        public SignalAwaiter(GodotObject source, StringName signal)
        {
            var callable = Callable.From<Variant[]>(args =>
            {
                _result = args;
                IsCompleted = true;
                _continuation?.Invoke();
            });
            source.Connect(signal, callable, (uint)GodotObject.ConnectFlags.OneShot);
        }

        public SignalAwaiter GetAwaiter() => this;
        public Variant[] GetResult() => _result;
        public void OnCompleted(Action continuation) => _continuation = continuation;
    }

    public static partial class Engine
    {
        /// <summary>Runs engine-called code; an exception is printed, as Godot does, not thrown.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { PrintException(e.InnerException ?? e); }
            catch (Exception e) { PrintException(e); }
        }

        internal static void PrintException(Exception e) => GD.PrintErr($"ERROR: {e.GetType().FullName}: {e.Message}\n{e.StackTrace}");
    }
}
