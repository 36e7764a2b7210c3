/*
 * Checks how the leaderboard ranks, trims, saves and loads its entries. Each test starts a Session
 * with the given leaderboard file contents, or none, then reads the board as text, either rendered
 * by LeaderboardManager.Instance into a fresh RichTextLabel or shown by the LeaderboardReader
 * scene.
 */
using System.IO;
using Godot;
using TheMisinformant;
using Xunit;

namespace Tests
{
    public class LeaderboardTests
    {
        /// <summary>
        /// Builds one entry as compact JSON, whereas the file the manager writes has a space after
        /// each colon, as the asserts show.
        /// </summary>
        private static string Entry(string name, int year, int month, int accuracy) =>
            $"{{\"name\":\"{name}\",\"year\":{year},\"month\":{month},\"accuracy\":{accuracy}}}";

        private static string Board(Session s)
        {
            var label = new RichTextLabel();
            LeaderboardManager.Instance.UpdateLeaderboardText(label);
            return label.Text;
        }

        [Fact]
        public void TheBoardSortsByTenureAccuracyAndNameKeepsFiveAndSaves()
        {
            // Six entries go into a board of five. Bob leads on year 2; within year 1, month 3,
            // Cid's 90 beats the two 50s, and Ada and Eve tie there and are ordered by name; Dan's
            // month 2 is fifth, and Fay's month 1 drops off.
            var file = "[" + string.Join(",", Entry("Eve", 1, 3, 50), Entry("Bob", 2, 1, 10), Entry("Cid", 1, 3, 90),
                Entry("Ada", 1, 3, 50), Entry("Dan", 1, 2, 99), Entry("Fay", 1, 1, 100)) + "]";
            using var s = new Session("MainMenu", leaderboard: file);
            string text = Board(s);
            Assert.Matches(@"^1\. Name: Bob[^$]*2\. Name: Cid[^$]*3\. Name: Ada[^$]*4\. Name: Eve[^$]*5\. Name: Dan", text);
            Assert.DoesNotContain("Fay", text);

            var manager = LeaderboardManager.Instance;
            // With the board full, year 1, month 3 beats Dan's last place, while a tenure equal to
            // Dan's does not qualify.
            Assert.True(manager.IsTopTenCandidate(1, 3));
            Assert.False(manager.IsTopTenCandidate(1, 2));
            Assert.True(manager.IsTopTenCandidate(2, 1) && manager.IsTopTenCandidate(3, 1));

            // Gus, in year 3, goes to the top even with accuracy 0, and Dan is pushed out of both
            // the board and the file.
            manager.AddNewEntry("Gus", 3, 1, 0);
            Assert.StartsWith("1. Name: Gus", Board(s));
            Assert.DoesNotContain("Dan", Board(s));
            Assert.DoesNotContain("Dan", File.ReadAllText(s.LeaderboardFile));
            Assert.Contains("\"name\": \"Gus\"", File.ReadAllText(s.LeaderboardFile));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("{not json")]
        public void AMissingEmptyOrBrokenFileGivesAnEmptyBoardThatTakesAnyTenure(string content)
        {
            using var s = new Session("MainMenu", leaderboard: content);
            // A missing, empty or broken file gives an empty board, any tenure qualifies, and the
            // first added entry writes a JSON array.
            Assert.Equal("", Board(s));
            Assert.True(LeaderboardManager.Instance.IsTopTenCandidate(1, 1));
            LeaderboardManager.Instance.AddNewEntry("Ann", 1, 1, 0);
            Assert.StartsWith("[", File.ReadAllText(s.LeaderboardFile));
        }

        [Fact]
        public void TheReaderListsTheEntriesTheManagerSaved()
        {
            using var s = new Session("LeaderboardReader");
            LeaderboardManager.Instance.AddNewEntry("Anna", 1, 2, 40);
            // Only one line shows for Anna, with her Feb tenure, not her second, shorter entry;
            // Olli's April ranks first.
            LeaderboardManager.Instance.AddNewEntry("Anna", 1, 1, 30);
            LeaderboardManager.Instance.AddNewEntry("Olli", 1, 4, 90);
            s.Host.Call("LeaderboardReader", "LoadLeaderboard");
            Assert.Equal("1. Olli: Year 1, Apr\n2. Anna: Year 1, Feb\n", s.Text("LeaderboardReader"));
        }
    }
}
