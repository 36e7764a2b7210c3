// The scenes, built in code as their .tscn files would hold them: node names and classes from the
// game code's own paths, its [Export] fields, and the connections of handlers the code defines but
// never connects. Also the autoloads, added under /root as Godot's project settings would.
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;
using TheMisinformant;
using TheMisinformantV;
using Welnolio;

namespace Host
{
    public static partial class Scenes
    {
        private static readonly Dictionary<string, Func<Node>> Named = new()
        {
            ["main"] = StartUp,
            ["StartUp"] = StartUp,
            ["MainMenu"] = MainMenu,
            ["OptionsMenu"] = () => OptionsScreen<OptionsMenu>("OptionsMenu"),
            ["ZaldatiaOptionsMenu"] = () => OptionsScreen<ZaldatiaOptionsMenu>("ZaldatiaOptionsMenu"),
            ["GameScene"] = GameSceneRoot,
            ["Welnolio"] = WelnolioMenu,
            ["M_Game"] = WelnolioGame,
            ["Zaldatia"] = Zaldatia,
            ["Ralravik"] = Ralravik,
        };

        public static IEnumerable<string> Names => Named.Keys;

        /// <summary>A scene the host builds, or a node class of the game run alone as its scene.</summary>
        public static Node Create(string name)
        {
            if (Named.TryGetValue(name, out var build)) return build();
            var type = typeof(Scenes).Assembly.GetTypes().FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Node).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null) return null;
            var node = (Node)Activator.CreateInstance(type);
            node.Name = type.Name;
            return node;
        }

        public static void Register()
        {
            PackedScene.Files.Clear();
            PackedScene.Files["res://Welnolio/TestZone/M_Game.tscn"] = new PackedScene(WelnolioGame);
            foreach (var screen in new[] { "M_Leaderboards", "M_Credits", "M_Settings" })
                PackedScene.Files[$"res://Welnolio/TestZone/{screen}.tscn"] = new PackedScene(() => N<Control>(screen));
        }

        // Building blocks

        private static T N<T>(string name, params Node[] children) where T : Node, new()
        {
            var node = new T { Name = name };
            foreach (var child in children) node.AddChild(child);
            return node;
        }

        /// <summary>
        /// A Godot Button starts with empty text; here a button with no text given shows its node
        /// name.
        /// </summary>
        private static Button Btn(string name, string text = null, bool disabled = false) =>
            new Button { Name = name, Text = text ?? name, Disabled = disabled };

        private static T Hidden<T>(T item) where T : CanvasItem
        {
            item.Visible = false;
            return item;
        }

        /// <summary>
        /// Godot's Range defaults to a maximum of 100 and a step of 1, so each slider here is given
        /// a range of 0 to 1 in steps of 0.01.
        /// </summary>
        private static T Slider<T>(string name) where T : HSlider, new() => new T { Name = name, MaxValue = 1, Step = 0.01 };

        /// <summary>Connects a signal of the node at FROM to METHOD of the node at TO (paths from ROOT).</summary>
        private static void On(Node root, string from, string signal, string to, string method) =>
            Get(root, from).Connect(signal, new Callable(Get(root, to), method));

        /// <summary>Connects the pressed signal of each button below OWNER to OWNER's method.</summary>
        private static void Pressed(Node root, string owner, params (string button, string method)[] buttons)
        {
            foreach (var (button, method) in buttons) On(root, owner + "/" + button, "pressed", owner, method);
        }

        /// <summary>An animation track's method call at the end of NAME.</summary>
        private static void AtEnd(Node root, string player, string animation, string to, string method)
        {
            var target = Get(root, to);
            // Godot emits animation_finished only for an animation that does not loop, so a
            // looping animation never makes this call, even where a method track in a scene file
            // would.
            Get(root, player).Connect("animation_finished", Callable.From<StringName>(name =>
            {
                // Every finished animation of the player reaches this handler, so the name check
                // keeps the call to the one animation given.
                if (name == animation) target.Call(method);
            }));
        }

        private static Node Get(Node root, string path) => path == "." ? root : root.GetNode(path);

        private static void Export(Node root, string path, string field, Variant value) => Get(root, path).Set(field, value);

        private static PackedScene Scene(Func<Node> build) => new PackedScene(build);

        // Autoloads

        public static void AddAutoloads(Window root)
        {
            // Godot adds autoloads as children of /root in the order set in the project settings,
            // before the main scene; here they are added in the order of the list below.
            var references = N<SceneReferences>("SceneReferences");
            references.startGame = Scene(GameSceneRoot);
            references.mainMenu = Scene(MainMenu);
            references.startUp = Scene(StartUp);

            var writer = N<LeaderboardWriter>("LeaderboardWriter", new LineEdit { Name = "LineEdit" },
                N<RichTextLabel>("CharCount"), N<RichTextLabel>("Warning"));
            Export(writer, ".", "lineEdit", writer.GetNode("LineEdit"));
            Export(writer, ".", "charCountLabel", writer.GetNode("CharCount"));
            Export(writer, ".", "warningLabel", writer.GetNode("Warning"));

            var audio = N<AudioController>("AudioController");
            foreach (var player in new[] { "MenuMusic", "GameMusic", "WinMusic", "LossAmb", "WinAmb" })
                audio.AddChild(N<AnimationPlayer>("AnimationPlayer" + player));
            foreach (var sound in new[] { "Button", "Paper1", "Lamp", "Report", "Stamp", "Timer", "LossAmbience", "WinAmbience" })
                audio.AddChild(N<AudioStreamPlayer>(sound));

            foreach (var node in new Node[]
            {
                N<GameData>("GameData"), N<SettingsManager>("SettingsManager"), references, N<SceneManager>("SceneManager"),
                N<LeaderboardManager>("LeaderboardManager"),
                N<Transition>("Transition", N<AnimationPlayer>("AnimationPlayer"), N<AnimationPlayer>("LossReasonPlayer"),
                    N<AnimationPlayer>("LeaderboardEntry"), writer),
                N<GameReset>("GameReset"), audio,
            })
                root.AddChild(node);
        }

        // The game's screens

        private static Node StartUp()
        {
            var root = N<StartUp>("StartUp", Btn("Button", "Start"));
            On(root, "Button", "pressed", ".", "startGame");
            return root;
        }

        private static Node MainMenu()
        {
            var root = N<MainMenu>("MainMenu",
                N<VBoxContainer>("VBoxContainer", Btn("Button", "New game"), Btn("Button2", "Options"), Btn("Button3", "Quit")),
                N<LogoFlicker>("Logo", N<AnimationPlayer>("AnimationPlayer"), N<Godot.Timer>("Timer")),
                N<LightBounce>("Lamp"),
                N<MainMenuOptions>("MainMenuOptions",
                    N<AnimationPlayer>("AnimationPlayer"),
                    N<global::CheckBox>("PlayTutorial"),
                    Slider<TheMisinformant.MasterSlider>("MasterSlider"),
                    Slider<TheMisinformant.MusicSlider>("MusicSlider"),
                    Slider<TheMisinformant.FxSlider>("FxSlider"),
                    Btn("Credits"), Btn("Leaderboard"), Btn("Back"),
                    Hidden(N<TextureRect>("CreditsWindow", Btn("Back"))),
                    Hidden(N<TextureRect>("LeaderboardWindow", N<RichTextLabel>("LeaderboardContent"), Btn("Back")))));
            Flicker(root, "Logo");
            Light(root, "Lamp");
            Export(root, "MainMenuOptions", "playTutorial", root.GetNode("MainMenuOptions/PlayTutorial"));
            Export(root, "MainMenuOptions", "leaderboardContent", root.GetNode("MainMenuOptions/LeaderboardWindow/LeaderboardContent"));
            Pressed(root, "MainMenuOptions", ("PlayTutorial", "OnCheckPressed"), ("Credits", "OnCreditsPressed"),
                ("CreditsWindow/Back", "OnCreditsBackPressed"), ("Leaderboard", "OnLeaderboardPressed"),
                ("LeaderboardWindow/Back", "OnLeaderboardBackPressed"), ("Back", "OnBackPressed"));
            return root;
        }

        private static void Light(Node root, string path)
        {
            foreach (var (field, value) in new[] { ("_scaleXFrom", 1f), ("_scaleXTo", 1.1f), ("_scaleYFrom", 1f), ("_scaleYTo", 1.1f),
                ("_energyFrom", 0.8f), ("_energyTo", 1.2f), ("_time", 1.5f) })
                Export(root, path, field, value);
        }

        /// <summary>A logo flicker with its AnimationPlayer and Timer children, started on ready.</summary>
        private static void Flicker(Node root, string path)
        {
            Export(root, path, "_ani", root.GetNode(path + "/AnimationPlayer"));
            Export(root, path, "timer", root.GetNode(path + "/Timer"));
            // Godot emits the ready signal after the node's own _Ready has run, so startTimer runs
            // after it.
            On(root, path, "ready", path, "startTimer");
        }

        /// <summary>A stamper with its Stamper and AnimationPlayer children: stamps in the order publish, fix, reject.</summary>
        private static void Stamper(Node root, string path, string stampsField)
        {
            Export(root, path, stampsField, Variant.From(new[] { Stamp("StampTruth"), Stamp("StampFix"), Stamp("StampFake") }));
            Export(root, path, "_stamper", root.GetNode(path + "/Stamper"));
            Export(root, path, "_ani", root.GetNode(path + "/AnimationPlayer"));
            AtEnd(root, path + "/AnimationPlayer", "Stamp_Ani", path, "SpawnStamp");
        }

        private static PackedScene Stamp(string name) => Scene(() => N<Sprite2D>(name));

        private static Node OptionsScreen<T>(string name) where T : Control, new() =>
            N<T>(name, N<TextureRect>("TextureRect", Btn("Button", "Main menu")));
    }
}
