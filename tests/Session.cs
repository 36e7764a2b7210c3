using System;
using System.IO;
using System.Linq;
using Godot;
using Host;
using TheMisinformant;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Boots a scene through the host with res:// and user:// in temporary folders, and captures the printed output.</summary>
    public sealed class Session : IDisposable
    {
        public const string Buttons = "GameScene/GameSceneButtonsCanvas/GameSceneButtons";
        public const string Writer = "Transition/LeaderboardWriter";

        private static readonly string Src = GameHost.FindResDir();
        private readonly TextWriter _out = Console.Out, _err = Console.Error;
        private readonly StringWriter _log = new();
        public readonly string Res = Temp(), User = Temp();
        public GameHost Host { get; private set; }

        /// <summary>TUTORIAL null leaves no settings file, so the game writes its defaults.</summary>
        public Session(string scene = "main", bool? tutorial = false, string leaderboard = null)
        {
            foreach (var file in Directory.GetFiles(Src, "*", SearchOption.AllDirectories))
            {
                var rel = Path.GetRelativePath(Src, file);
                if (rel.EndsWith(".cs") || rel.EndsWith(".csproj") || rel.StartsWith(".godot") || rel.StartsWith("bin") || rel.StartsWith("obj") || rel.EndsWith("leaderboard.json")) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Res, rel)));
                File.Copy(file, Path.Combine(Res, rel));
            }
            if (tutorial != null)
                File.WriteAllText(Path.Combine(User, "settings.cfg"), $"[Settings]\n\nPlayTutorial={tutorial.ToString().ToLower()}\nMaster=0.5\nMusic=0.6\nSFX=1.0\n");
            if (leaderboard != null) File.WriteAllText(LeaderboardFile, leaderboard);
            Console.SetOut(_log);
            Console.SetError(_log);
            Boot(scene);
        }

        public void Boot(string scene) => Host = new GameHost(scene, Res, User);

        public string LeaderboardFile => Path.Combine(User, "leaderboard.json");
        public string ArticlesFile => Path.Combine(Res, "Jalmera", "articles.json");

        /// <summary>Replaces the article file with articles titled T and their id.</summary>
        public void WriteArticles(params (int id, string type, int difficulty)[] articles) =>
            File.WriteAllText(ArticlesFile, "[" + string.Join(",", articles.Select(a =>
                $"{{\"id\":{a.id},\"title\":\"T{a.id}\",\"content\":\"C\",\"difficulty\":{a.difficulty},\"type\":\"{a.type}\",\"clickbait\":0,\"accept\":\"a\",\"edit\":\"e\"}}")) + "]");
        public string SettingsText => File.ReadAllText(Path.Combine(User, "settings.cfg"));
        public string Output => _log.ToString();
        public SceneTree Tree => Host.Tree;
        public Node Scene => Host.Tree.CurrentScene;
        public T Node<T>(string path) where T : class => Host.Node<T>(path);
        public bool Has(string path) => Host.Tree.Root.GetNodeOrNull(path) != null;
        public string Text(string path) => GameHost.Text(Host.Node(path));
        public bool Press(string path) => Host.Press(path);
        public void Wait(double seconds) => Host.Wait(seconds);
        public string Last(string player) => Node<AnimationPlayer>(player).AssignedAnimation;
        public bool Playing(string sound) => Node<AudioStreamPlayer>("AudioController/" + sound).Playing;

        /// <summary>From the start screen, through the main menu (its music on), to the game scene with its first article rising.</summary>
        public void NewGame()
        {
            Press("StartUp/Button");
            Wait(4.5);
            Press("MainMenu/VBoxContainer/Button");
            Wait(3);
        }

        public static NewspaperReader.Article OnDesk => GameData.Instance.Articles.Find(a => a.Id == GameData.Instance.CurrentArticleId);

        /// <summary>The right answer for the article on the desk: publish a fact, fix an edited one, reject a lie.</summary>
        public static string Correct(NewspaperReader.Article article) => Buttons + "/ButtonContainer/" + article.Type switch
        {
            "Fact" => "Button",
            "Edit" => "Button2",
            _ => "Button3"
        };

        /// <summary>Answers every article correctly as it comes up, until DONE or LIMIT seconds.</summary>
        public void PlayUntil(Func<bool> done, double limit)
        {
            for (double t = 0; t < limit && !done(); t += 0.25)
            {
                if (!Node<Button>(Buttons + "/ButtonContainer/Button").Disabled) Press(Correct(OnDesk));
                Wait(0.25);
            }
            Assert.True(done(), "the awaited state did not come");
        }

        public void Dispose()
        {
            Console.SetOut(_out);
            Console.SetError(_err);
            foreach (var dir in new[] { Res, User }) try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private static string Temp() => Directory.CreateTempSubdirectory("desk").FullName;
    }
}
