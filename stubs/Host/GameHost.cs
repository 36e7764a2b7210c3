// The host: starts the game as Godot would (autoloads, then a scene), runs frames on the engine
// stand-in's clock and carries out the player's commands. The commands and the tests use this API.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Godot;

namespace Host
{
    public sealed class GameHost
    {
        public SceneTree Tree { get; }

        /// <summary>Boots the autoloads and SCENE: "main", a scene the host builds, or a node class run alone.</summary>
        public GameHost(string scene = "main", string resDir = null, string userDir = null)
        {
            ProjectSettings.ResDir = resDir ?? Environment.GetEnvironmentVariable("GODOT_RES_DIR") ?? FindResDir();
            if (userDir != null) ProjectSettings.UserDir = userDir;
            Tree = new SceneTree();
            Scenes.Register();
            Scenes.AddAutoloads(Tree.Root);
            var root = Scenes.Create(scene) ?? throw new ArgumentException($"Unknown scene or node class '{scene}'.");
            Tree.CurrentScene = root;
            Tree.Root.AddChild(root);
            Tree.Step();
        }

        /// <summary>The src/ folder of the checkout that holds the working directory or this program.</summary>
        public static string FindResDir()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return Path.Combine(dir.FullName, "src");
            return Directory.GetCurrentDirectory();
        }

        public bool QuitRequested => Tree.QuitRequested;

        public Node Node(string path) => Tree.Root.GetNodeOrNull(path)
            ?? throw new ArgumentException($"No node at '{path}'.");

        public T Node<T>(string path) where T : class => (T)(object)Node(path);

        /// <summary>Runs a player's action on the game thread, then the deferred calls it left.</summary>
        private void Act(Action action)
        {
            Tree.UseContext();
            action();
            Tree.FlushDeferred();
        }

        /// <summary>Presses a button; refused (false) while it is disabled.</summary>
        public bool Press(string path)
        {
            var button = Node<BaseButton>(path);
            if (button.Disabled) return false;
            Act(() =>
            {
                if (button.ToggleMode) button.ButtonPressed = !button.ButtonPressed;
                button.EmitSignal("pressed");
            });
            return true;
        }

        public bool Toggle(string path) => Press(path);

        public void Slide(string path, double value) => Act(() => Node<Godot.Range>(path).Value = value);

        public void Type(string path, string text) => Act(() =>
        {
            var edit = Node<LineEdit>(path);
            edit.Text = text;
            // Godot's LineEdit doesn't emit text_changed when Text is assigned in code, so the
            // typed text is announced here as a player's typing would announce it.
            edit.EmitSignal("text_changed", edit.Text);
        });

        public void Enter(string path)
        {
            var edit = Node<LineEdit>(path);
            Act(() => edit.EmitSignal("text_submitted", edit.Text));
        }

        public Variant Call(string path, string method, string arg = null)
        {
            Variant result = default;
            Act(() => result = arg == null ? Node(path).Call(method) : Node(path).Call(method, arg));
            return result;
        }

        public void Wait(double seconds) => Tree.Advance(seconds);

        public string Show(string path)
        {
            var node = Node(path);
            var line = new StringBuilder($"{path}: {node.GetType().Name}");
            if (node is CanvasItem item) line.Append($" visible={item.Visible}");
            if (node is BaseButton button) line.Append($" disabled={button.Disabled} pressed={button.ButtonPressed}");
            if (Text(node) is string text) line.Append($" text=\"{text.Replace("\n", "\\n")}\"");
            if (node is Godot.Range range) line.Append($" value={range.Value}");
            if (node is AnimationPlayer player) line.Append($" animation=\"{player.CurrentAnimation}\" last=\"{player.AssignedAnimation}\"");
            if (node is AudioStreamPlayer sound) line.Append($" playing={sound.Playing}");
            if (node is Sprite2D sprite) line.Append($" texture=\"{sprite.Texture?.ResourcePath}\"");
            if (node is Node2D n2) line.Append($" position={n2.Position}");
            if (node is Control c) line.Append($" position={c.Position}");
            return line.ToString();
        }

        /// <summary>The text a label, button or line edit shows; null for other nodes.</summary>
        public static string Text(Node node) => node switch
        {
            Label l => l.Text,
            RichTextLabel r => r.Text,
            Button b => b.Text,
            LineEdit e => e.Text,
            _ => null
        };

        public string TreeText(string path = null)
        {
            var text = new StringBuilder();
            void Walk(Node node, int depth)
            {
                text.Append(new string(' ', depth * 2)).Append($"{node.Name} ({node.GetType().Name})");
                if (Text(node) is string t && t.Length > 0) text.Append($" \"{(t.Length > 60 ? t[..60] + "..." : t).Replace("\n", "\\n")}\"");
                text.Append('\n');
                foreach (var child in node.GetChildren()) Walk(child, depth + 1);
            }
            Walk(path == null ? Tree.Root : Node(path), 0);
            return text.ToString().TrimEnd('\n');
        }

        public string Buses() => string.Join("\n", Enumerable.Range(0, AudioServer.BusCount)
            .Select(i => $"{AudioServer.GetBusName(i)}: {AudioServer.GetBusVolumeDb(i):0.00} dB"));

        /// <summary>Reads commands, one a line, until quit, the end of input or the game quitting.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                output.WriteLine("> " + line);
                var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                string Arg(int i) => parts.Length > i ? parts[i] : null;
                try
                {
                    switch (parts[0])
                    {
                        case "press": if (!Press(Arg(1))) output.WriteLine($"refused: {Arg(1)} is disabled"); break;
                        case "toggle": Toggle(Arg(1)); break;
                        case "slide": Slide(Arg(1), double.Parse(Arg(2), System.Globalization.CultureInfo.InvariantCulture)); break;
                        case "type": Type(Arg(1), Arg(2) ?? ""); break;
                        case "enter": Enter(Arg(1)); break;
                        case "call":
                            var rest = Arg(2)?.Split(' ', 2);
                            var result = Call(Arg(1), rest[0], rest.Length > 1 ? rest[1] : null);
                            if (result.Obj != null) output.WriteLine(result.ToString());
                            break;
                        case "wait": Wait(double.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture)); break;
                        case "show": output.WriteLine(Show(Arg(1))); break;
                        case "tree": output.WriteLine(TreeText(Arg(1))); break;
                        case "buses": output.WriteLine(Buses()); break;
                        case "quit": return;
                        default: output.WriteLine($"unknown command: {parts[0]}"); break;
                    }
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidCastException || e is FormatException || e is NullReferenceException || e is MissingMethodException)
                {
                    output.WriteLine("error: " + e.Message);
                }
                output.Flush();
            }
        }

        public static int Main(string[] args)
        {
            var host = new GameHost(args.Length > 0 ? args[0] : "main");
            host.Run(Console.In, Console.Out);
            return host.Tree.ExitCode;
        }
    }
}
