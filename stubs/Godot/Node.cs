// Stand-in for Godot's scene tree: Node, Viewport/Window, SceneTree and its frames on a simulated
// clock (deferred calls, timers, tweens, animations, sounds, _Process, frees), headless.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Godot
{
    public partial class Node : GodotObject
    {
        public enum InternalMode { Disabled = 0, Front = 1, Back = 2 }

        private readonly List<Node> _children = new();
        private Node _parent;
        private SceneTree _tree;
        private bool _readyDone;
        private StringName _name = "";

        public StringName Name
        {
            get => _name;
            set { _name = value; _parent?.ValidateChildName(this); }
        }

        public event Action Ready { add => Connect("ready", Callable.From(value)); remove => Disconnect("ready", Callable.From(value)); }

        public virtual void _EnterTree() { }
        public virtual void _ExitTree() { }
        public virtual void _Ready() { }
        public virtual void _Process(double delta) { }

        public Node GetParent() => _parent;
        public IReadOnlyList<Node> GetChildren() => _children.ToArray();
        public bool IsInsideTree() => _tree != null;

        public SceneTree GetTree()
        {
            if (_tree == null) GD.PrintErr($"ERROR: Node '{Name}' is not inside the scene tree.");
            return _tree;
        }

        public Viewport GetViewport()
        {
            for (Node n = this; n != null; n = n._parent) if (n is Viewport v) return v;
            return null;
        }

        public NodePath GetPath() => _parent == null ? (_tree != null ? "/" + Name : Name.ToString()) : _parent.GetPath() + "/" + Name;

        private void ValidateChildName(Node child)
        {
            string name = child._name;
            if (string.IsNullOrEmpty(name)) name = "@" + child.GetType().Name;
            int n = 2;
            string candidate = name;
            while (_children.Any(c => c != child && c._name == candidate)) candidate = "@" + name.TrimStart('@') + "@" + n++;
            child._name = candidate;
        }

        public void AddChild(Node node, bool forceReadableName = false, InternalMode @internal = InternalMode.Disabled)
        {
            // forceReadableName and @internal are ignored in this stub, so internal children show
            // up in GetChildren, which Godot leaves out by default.
            if (node._parent != null)
            {
                GD.PrintErr($"ERROR: Can't add child '{node.Name}' to '{Name}', already has a parent '{node._parent.Name}'.");
                return;
            }
            node._parent = this;
            _children.Add(node);
            ValidateChildName(node);
            if (_tree != null) node.Enter(_tree);
        }

        /// <summary>Enters the tree: _EnterTree parents first, then _Ready children first, then ready.</summary>
        internal void Enter(SceneTree tree)
        {
            PropagateEnter(tree);
            PropagateReady();
        }

        public void RemoveChild(Node node)
        {
            // A node that is not a child is skipped silently in this stub, whereas Godot prints an
            // error.
            if (node._parent != this) return;
            if (node._tree != null) node.PropagateExit();
            _children.Remove(node);
            node._parent = null;
        }

        private void PropagateEnter(SceneTree tree)
        {
            _tree = tree;
            Engine.Guard(_EnterTree);
            foreach (var child in _children.ToArray()) child.PropagateEnter(tree);
        }

        private void PropagateReady()
        {
            foreach (var child in _children.ToArray()) if (child._parent == this) child.PropagateReady();
            if (_readyDone || _tree == null) return;
            _readyDone = true;
            Engine.Guard(_Ready);
            EmitSignal("ready");
        }

        private void PropagateExit()
        {
            foreach (var child in _children.ToArray()) child.PropagateExit();
            Engine.Guard(_ExitTree);
            _tree = null;
        }

        internal void Free()
        {
            _parent?.RemoveChild(this);
            MarkFreed();
        }

        private void MarkFreed()
        {
            IsFreed = true;
            foreach (var child in _children) child.MarkFreed();
        }

        public void QueueFree() => SceneTree.Instance?.QueueDelete(this);

        public Node GetNode(NodePath path)
        {
            var node = GetNodeOrNull(path);
            if (node == null) GD.PrintErr($"ERROR: Node not found: \"{path}\" (relative to \"{GetPath()}\").");
            return node;
        }

        public T GetNode<T>(NodePath path) where T : class => (T)(object)GetNode(path);

        public T GetNodeOrNull<T>(NodePath path) where T : class => GetNodeOrNull(path) as T;

        public Node GetNodeOrNull(NodePath path)
        {
            string p = path;
            Node current = this;
            if (p.StartsWith("/"))
            {
                if (_tree == null || !(p == "/root" || p.StartsWith("/root/"))) return null;
                current = _tree.Root;
                p = p.Substring("/root".Length);
            }
            foreach (var part in p.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                current = Child(current, part);
                if (current == null) return null;
            }
            return current;
        }

        private static Node Child(Node node, string part) => part switch
        {
            "." => node,
            ".." => node._parent,
            _ => node._children.FirstOrDefault(c => c._name == part)
        };

        public Tween CreateTween()
        {
            var tween = SceneTree.Instance?.CreateTween() ?? new Tween();
            tween.Bound = this;
            return tween;
        }

        /// <summary>This node and every descendant, parents first.</summary>
        internal IEnumerable<Node> Subtree()
        {
            yield return this;
            foreach (var child in _children.ToArray())
                foreach (var n in child.Subtree()) yield return n;
        }

        /// <summary>Per-frame engine work of built-in node types (timers, animations, sounds).</summary>
        internal virtual void EngineProcess(double delta) { }
    }

    public partial class Viewport : Node
    {
        /// <summary>
        /// Always a fixed 1280 by 720 rectangle at the origin, whereas Godot reports the viewport's
        /// actual visible area.
        /// </summary>
        public Rect2 GetVisibleRect() => new Rect2(new Vector2(0, 0), new Vector2(1280, 720));
    }

    public partial class Window : Viewport { }

    public partial class SceneTreeTimer : GodotObject
    {
        public double TimeLeft { get; set; }
        public event Action Timeout { add => Connect("timeout", Callable.From(value)); remove => Disconnect("timeout", Callable.From(value)); }
    }

    /// <summary>Runs posted continuations on the game thread inside frames, as Godot's context does.</summary>
    internal sealed class GameSynchronizationContext : SynchronizationContext
    {
        internal readonly ConcurrentQueue<(SendOrPostCallback, object)> Queue = new();
        public override void Post(SendOrPostCallback d, object state) => Queue.Enqueue((d, state));
        public override void Send(SendOrPostCallback d, object state) => d(state);
    }

    public partial class SceneTree : GodotObject
    {
        /// <summary>
        /// Every Step advances time by exactly this amount, whereas Godot passes the real time
        /// elapsed since the last frame.
        /// </summary>
        public const double FrameDelta = 1.0 / 60.0;

        /// <summary>The running tree (Godot's main loop); a new tree replaces it.</summary>
        public static SceneTree Instance { get; private set; }

        private readonly Queue<Action> _deferred = new();
        private readonly List<Node> _deleteQueue = new();
        private readonly List<SceneTreeTimer> _timers = new();
        private readonly GameSynchronizationContext _context = new();
        internal readonly List<Tween> Tweens = new();

        public Window Root { get; } = new Window();
        public Node CurrentScene { get; set; }
        public double Time { get; private set; }
        public bool QuitRequested { get; private set; }
        public int ExitCode { get; private set; }

        public SceneTree()
        {
            Instance = this;
            AudioServer.Reset();
            GD.ClearCache();
            Root.Name = "root";
            Root.Enter(this);
            UseContext();
        }

        /// <summary>Makes this tree's synchronization context the current one on the calling (game) thread.</summary>
        public void UseContext() => SynchronizationContext.SetSynchronizationContext(_context);

        internal void Defer(Action action) => _deferred.Enqueue(action);
        internal void QueueDelete(Node node) { if (!_deleteQueue.Contains(node)) _deleteQueue.Add(node); }

        /// <summary>
        /// processAlways, processInPhysics and ignoreTimeScale are ignored in this stub. Each timer
        /// simply loses FrameDelta per Step until it fires.
        /// </summary>
        public SceneTreeTimer CreateTimer(double timeSec, bool processAlways = true, bool processInPhysics = false, bool ignoreTimeScale = false)
        {
            var timer = new SceneTreeTimer { TimeLeft = timeSec };
            _timers.Add(timer);
            return timer;
        }

        public Tween CreateTween()
        {
            var tween = new Tween();
            Tweens.Add(tween);
            return tween;
        }

        public Error ChangeSceneToPacked(PackedScene packedScene)
        {
            var scene = packedScene?.Instantiate();
            if (scene == null) return Error.CantCreate;
            Defer(() =>
            {
                CurrentScene?.Free();
                CurrentScene = scene;
                Root.AddChild(scene);
            });
            return Error.Ok;
        }

        public Error ChangeSceneToFile(string path)
        {
            string key = ProjectSettings.LocalizePath(path);
            if (!PackedScene.Files.TryGetValue(key, out var scene))
            {
                GD.PrintErr($"ERROR: Resource file not found: {key}");
                GD.PrintErr($"ERROR: SceneTree.ChangeSceneToFile: Failed to load scene '{key}'.");
                return Error.CantOpen;
            }
            return ChangeSceneToPacked(scene);
        }

        public void Quit(int exitCode = 0)
        {
            // Only records the request and code in this stub: Advance stops stepping, but nothing
            // shuts down as Godot would.
            QuitRequested = true;
            ExitCode = exitCode;
        }

        /// <summary>Runs deferred calls and posted continuations until none are left.</summary>
        public void FlushDeferred()
        {
            UseContext();
            for (int guard = 0; guard < 100000; guard++)
            {
                if (_deferred.TryDequeue(out var action)) Engine.Guard(action);
                else if (_context.Queue.TryDequeue(out var post)) Engine.Guard(() => post.Item1(post.Item2));
                else return;
            }
        }

        /// <summary>One frame.</summary>
        public void Step()
        {
            FlushDeferred();
            Time += FrameDelta;
            foreach (var timer in _timers.ToArray())
            {
                timer.TimeLeft -= FrameDelta;
                if (timer.TimeLeft > 0) continue;
                _timers.Remove(timer);
                timer.EmitSignal("timeout");
            }
            var nodes = Root.Subtree().ToList();
            void EngineProcess<T>() where T : Node
            {
                foreach (var node in nodes.OfType<T>()) if (node.IsInsideTree()) Engine.Guard(() => node.EngineProcess(FrameDelta));
            }
            EngineProcess<Timer>();
            foreach (var tween in Tweens.ToArray()) Engine.Guard(() => { if (!tween.Advance(FrameDelta)) Tweens.Remove(tween); });
            EngineProcess<AnimationPlayer>();
            EngineProcess<AudioStreamPlayer>();
            foreach (var node in nodes) if (node.IsInsideTree()) Engine.Guard(() => node._Process(FrameDelta));
            FlushDeferred();
            foreach (var node in _deleteQueue.ToArray()) node.Free();
            _deleteQueue.Clear();
        }

        /// <summary>Lets game time pass, a frame at a time.</summary>
        public void Advance(double seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / FrameDelta); i < n && !QuitRequested; i++) Step();
        }
    }
}
