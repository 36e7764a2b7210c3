/*
 * Tests the desk's rules on the game scene with the tutorial off. The rules covered are answer
 * scoring, reputation and money changes, accuracy and flavour text, and article choice by
 * difficulty. They also include month-end outcomes, the calendar across years, the newspaper's
 * rise and fall, the monthly report and the loss paper. Each test sets GameData fields or writes
 * an articles file, calls one component, and reads GameData and label texts back. The timed tests
 * shorten the month to 3.1 seconds and move through it with waits.
 */
using System.Collections.Generic;
using System.IO;
using Godot;
using TheMisinformant;
using Xunit;

namespace Tests
{
    /// <summary>The rules the desk rests on, run on the game scene alone with the tutorial off.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Path prefix of the top UI, which holds the answer checker and the reputation, money and
        /// calendar nodes.
        /// </summary>
        private const string Top = "GameScene/TopUI/";

        private static Session Desk() => new Session("GameScene");

        /// <summary>
        /// Replaces the article list with a single article of id 99 and makes it current, so the
        /// answer checker scores that type and clickbait value.
        /// </summary>
        private static void Place(string type, int clickbait)
        {
            GameData.Instance.Articles = new List<NewspaperReader.Article>
            {
                new() { Id = 99, Title = "T", Content = "C", Difficulty = 1, Type = type, Clickbait = clickbait, Accept = "A", Edit = "E" }
            };
            GameData.Instance.CurrentArticleId = 99;
        }

        /// <summary>
        /// Each row gives the choice, article type, clickbait, money earned, reputation change from
        /// 50, whether the answer counts as correct, and flavour sentences added. Clickbait raises
        /// an accepted article's pay from 7500 to 12500 and turns a correct fact's +5 into -5. A
        /// reject never earns money or adds flavour, while every accept and edit adds one sentence.
        /// </summary>
        [Theory]
        [InlineData("Accept", "Fact", 0, 7500, 5, 1, 1)]
        [InlineData("Accept", "Fact", 1, 12500, -5, 1, 1)]
        [InlineData("Accept", "Edit", 0, 7500, -10, 0, 1)]
        [InlineData("Accept", "Disinformation", 1, 12500, -20, 0, 1)]
        [InlineData("Edit", "Fact", 0, 4500, 0, 0, 1)]
        [InlineData("Edit", "Edit", 1, 15500, 0, 1, 1)]
        [InlineData("Edit", "Disinformation", 0, 4500, -20, 0, 1)]
        [InlineData("Reject", "Disinformation", 0, 0, 0, 1, 0)]
        [InlineData("Reject", "Edit", 1, 0, 0, 0, 0)]
        public void AnswerCheckerScoresByChoiceTypeAndClickbait(string choice, string type, int clickbait, int money, int reputation, int correct, int flavours)
        {
            using var s = Desk();
            Place(type, clickbait);
            // The checker method is called by name: the choice followed by AnswerCheck.
            s.Node<AnswerChecker>(Top + "AnswerChecker").Call(choice + "AnswerCheck");
            var data = GameData.Instance;
            // A correct answer must raise both the monthly and the overall correct totals.
            Assert.Equal((money, 50 + reputation, correct, correct), (data.currentMoneyAmount, data.currentReputation, data.monthlyTotalCorrect, data.overallTotalCorrect));
            Assert.Equal(flavours, data.flavourSentences.Count);
        }

        /// <summary>
        /// A straight line through 0 and 10000 would give 4000 at reputation 40. The curve must
        /// instead pass through 7200 there, compared to two decimals.
        /// </summary>
        [Theory]
        [InlineData(0, 0f)]
        [InlineData(40, 7200f)]
        [InlineData(100, 10000f)]
        public void BaseMoneyGrowsWithReputationWithNothingAtZeroAndABonusAtFull(int reputation, float expected)
        {
            using var s = Desk();
            GameData.Instance.currentReputation = reputation;
            Assert.Equal(expected, s.Node<AnswerChecker>(Top + "AnswerChecker").CalculateBaseMoney(), 2);
        }

        /// <summary>
        /// Traced: 90 + 25 stops at 100 and records +10 in green, and 10 - 25 stops at 0 and
        /// records -10 in red. An unclamped -5 is recorded as it is. The note shows the change
        /// actually applied, not the one asked for.
        /// </summary>
        [Theory]
        [InlineData(90, 25, 100, 10, "[center][color=#1A7A3E]+10%[/color][/center]")]
        [InlineData(10, -25, 0, -10, "[center][color=#B4202A]-10%[/color][/center]")]
        [InlineData(50, -5, 45, -5, "[center][color=#B4202A]-5%[/color][/center]")]
        public void ReputationIsClampedAndOnlyTheAppliedChangeIsCounted(int start, int change, int after, int counted, string note)
        {
            using var s = Desk();
            GameData.Instance.currentReputation = start;
            s.Node<ReputationChanger>(Top + "BG/Reputation/Reputation").ChangeReputation(change);
            Assert.Equal((after, counted), (GameData.Instance.currentReputation, GameData.Instance.reputationChange));
            Assert.Equal(note, s.Text(Top + "BG/Reputation/ReputationNotification"));
            Assert.Equal($"[center]{after}%[/center]", s.Text(Top + "BG/Reputation/Reputation"));
        }

        [Fact]
        public void TheSmallReputationLossStopsAtZero()
        {
            using var s = Desk();
            // Starting from 3, the small loss is cut to 3, so reputation lands on 0 and -3 is
            // recorded.
            GameData.Instance.currentReputation = 3;
            s.Node<ReputationChanger>(Top + "BG/Reputation/Reputation").DecreaseReputationLittle();
            Assert.Equal((0, -3), (GameData.Instance.currentReputation, GameData.Instance.reputationChange));
            Assert.Equal("[center]0%[/center]", s.Text(Top + "BG/Reputation/Reputation"));
        }

        [Fact]
        public void ExpensesTurnGreenAboveTheMoneyAndRedAgainOnlyWhenTheyFlip()
        {
            using var s = Desk();
            // Money starts at 0 against expenses of 30000. Going to 40000 rises above them and
            // flips to Green, and dropping to 20000 flips to Red. A further drop to 19000 stays
            // below, so no flip plays and the expenses label stays red. Income sums the three
            // changes.
            var money = s.Node<MoneyChanger>(Top + "BG/Money");
            var flip = s.Node<AnimationPlayer>(Top + "AnimationPlayerExpenses");
            money.ChangeMoney(40000);
            Assert.Equal("Green", flip.CurrentAnimation);
            Assert.Equal("[center][color=#1A7A3E]$+40000[/color][/center]", s.Text(Top + "BG/Money/MoneyNotification"));
            s.Wait(1.1);
            money.ChangeMoney(-20000);
            Assert.Equal("Red", flip.CurrentAnimation);
            Assert.Equal("[center][color=#B4202A]$-20000[/color][/center]", s.Text(Top + "BG/Money/MoneyNotification"));
            s.Wait(1.1);
            money.ChangeMoney(-1000);
            Assert.Equal("", flip.CurrentAnimation);
            Assert.Equal("[center][color=#B4202A]$30000[/color][/center]", s.Text(Top + "BG/Money/Expenses"));
            Assert.Equal((19000, 19000), (GameData.Instance.currentMoneyAmount, GameData.Instance.income));
        }

        [Fact]
        public void AccuracyRoundsHalvesToEvenAndFlavourPicksUpToThreeSentences()
        {
            // Monthly accuracy is 2 of 3, or 66.7, which rounds to 67. Overall accuracy is 5 of 8,
            // exactly 62.5, which rounds to the even 62. A month with no articles gives 0 rather
            // than dividing by zero.
            var data = new GameData { monthlyTotal = 3, monthlyTotalCorrect = 2, overallTotal = 8, overallTotalCorrect = 5 };
            data.monthlyMath();
            data.overallMath();
            Assert.Equal((67, 62), (data.monthlyAccuracy, data.overallAccuracy));
            data.monthlyTotal = 0;
            data.monthlyMath();
            Assert.Equal(0, data.monthlyAccuracy);

            // Four sentences yield three distinct picks and an emptied list, so the next call has
            // none and falls back to the no-news header.
            data.flavourSentences.AddRange(new[] { "a", "b", "c", "d" });
            data.flavourRandom();
            Assert.Equal("[b]Major news:[/b]", data.flavourH);
            Assert.Equal(3, new HashSet<string> { data.flavour1, data.flavour2, data.flavour3 }.Count);
            Assert.Empty(data.flavourSentences);
            data.flavourRandom();
            Assert.Equal("[b]No major news.[/b]", data.flavourH);
        }

        /// <summary>
        /// Article ids equal their difficulties, so the id drawn shows the difficulty. In year 1,
        /// month 1 draws 1 or 2 and month 10 draws 2 or 3; in year 3, month 1 draws only 4. Twenty
        /// reload-and-draw rounds give a stray pick many chances to show.
        /// </summary>
        [Theory]
        [InlineData(1, 1, new[] { 1, 2 })]
        [InlineData(10, 1, new[] { 2, 3 })]
        [InlineData(1, 3, new[] { 4 })]
        public void TheDifficultyWindowRisesWithTheMonthAndYear(int month, int year, int[] difficulties)
        {
            using var s = Desk();
            s.WriteArticles((1, "Fact", 1), (2, "Fact", 2), (3, "Fact", 3), (4, "Fact", 4));
            var reader = s.Node<NewspaperReader>("NewspaperScene/NewspaperReader");
            (GameData.Instance.monthNow, GameData.Instance.yearNow) = (month, year);
            for (int i = 0; i < 20; i++)
            {
                reader.LoadArticles();
                reader.ShowNextArticle();
                Assert.Contains(GameData.Instance.CurrentArticleId, difficulties);
            }
        }

        [Fact]
        public void EmptyPoolsFallBackToOthersAndReloadWhenAllAreUsed()
        {
            using var s = Desk();
            // The only article has difficulty 3. The reader still shows it, and after the current
            // id is cleared it shows the same article again.
            s.WriteArticles((7, "Fact", 3));
            var reader = s.Node<NewspaperReader>("NewspaperScene/NewspaperReader");
            reader.LoadArticles();
            reader.ShowNextArticle();
            Assert.Equal(7, GameData.Instance.CurrentArticleId);
            GameData.Instance.CurrentArticleId = 0;
            reader.ShowNextArticle();
            Assert.Equal(7, GameData.Instance.CurrentArticleId);
            Assert.StartsWith("[b]T7[/b]", reader.Text);
        }

        [Theory]
        [InlineData(null, "Article file not found.")]
        [InlineData("[", "Error loading articles:")]
        [InlineData("[]", "No articles found.")]
        public void AMissingBrokenOrEmptyArticleFileIsReportedOnThePaper(string content, string text)
        {
            using var s = Desk();
            // Null deletes the file; any other content is written in its place.
            if (content == null) File.Delete(s.ArticlesFile); else File.WriteAllText(s.ArticlesFile, content);
            var reader = s.Node<NewspaperReader>("NewspaperScene/NewspaperReader");
            reader.LoadArticles();
            Assert.StartsWith(text, reader.Text);
        }

        [Theory]
        [InlineData(10000, 50, "report", null)]
        [InlineData(0, 50, "loss", "money")]
        [InlineData(40000, 0, "loss", "reputation")]
        [InlineData(-1, 0, "loss", "money")]
        public void MonthEndGivesAReportOrALossWithItsReason(int money, int reputation, string outcome, string reason)
        {
            using var s = Desk();
            // A 3.1-second month ends within the 3.2-second wait. Mid-month, money is set to the
            // wanted leftover plus 30000, and every row expects those 30000 of expenses to be
            // taken. A leftover of 0 already loses on money, and reputation 0 loses even with
            // 40000 left.
            s.Node<MonthTimer>(Top + "BG/Calendar").monthLengthSeconds = 3.1f;
            s.Wait(1.6);
            (GameData.Instance.currentMoneyAmount, GameData.Instance.currentReputation) = (money + 30000, reputation);
            s.Wait(3.2);
            var scene = s.Node<GameScene>("GameScene");
            Assert.Equal((outcome == "report", outcome == "loss"), (scene.isMonthlyReportActive, scene.isEndingLossActive));
            if (reason != null) Assert.Equal(reason, s.Node<EndingScreenManager>("GameScene/EndingScreenManager").lossReason);
            Assert.Equal(money, GameData.Instance.currentMoneyAmount);
        }

        [Fact]
        public void MonthSixWinsInTheFirstYearOnlyAndDecemberWrapsWithExpensesRisingFaster()
        {
            using var s = Desk();
            var calendar = s.Node<MonthTimer>(Top + "BG/Calendar");
            var scene = s.Node<GameScene>("GameScene");
            calendar.monthLengthSeconds = 3.1f;
            // Ten million keeps money from causing a loss across all eighteen month ends.
            GameData.Instance.currentMoneyAmount = 10_000_000;
            // Each month end waits 3.2 seconds. When play continues, it then waits 4 seconds for
            // the report's Continue button and 1.1 seconds more.
            void EndMonth(bool continues = true)
            {
                s.Wait(3.2);
                if (!continues) return;
                s.Wait(4);
                Assert.True(s.Press(Session.Buttons + "/ContinueButton"));
                s.Wait(1.1);
            }
            s.Wait(1.5);
            for (int month = 1; month <= 5; month++) EndMonth();
            // Expenses start at 30000 and gain 5000 at each of the first five month ends.
            Assert.Equal(55000, GameData.Instance.expenses);
            // The sixth month of year 1 ends in victory rather than a report, so no Continue is
            // pressed.
            EndMonth(false);
            Assert.True(scene.isEndingVictoryActive);
            s.Wait(12);
            s.Press("GameScene/EndingScreenManager/Control/ButtonContainer/ContinueButton");
            s.Wait(2.3);
            // Continuing from the victory screen resumes the calendar at month 7.
            Assert.Equal(7, calendar.GetMonth());
            for (int month = 7; month <= 12; month++) EndMonth();
            Assert.Equal((1, 2), (GameData.Instance.monthNow, GameData.Instance.yearNow));
            // From 60000 after month six, the six ends from July to December add 35000: five steps
            // of 5000 and one of 10000, for 95000 in total.
            Assert.Equal(60000 + 5 * 5000 + 10000, GameData.Instance.expenses);
            for (int month = 1; month <= 5; month++) EndMonth();
            EndMonth(false);
            // In year 2, month six brings only a report.
            Assert.True(scene.isMonthlyReportActive);
            Assert.False(scene.isEndingVictoryActive);
        }

        [Fact]
        public void NewspaperDownLowersARaisedPaperWaitsForARisingOneAndFinishesADownOneAtOnce()
        {
            using var s = Desk();
            var scene = s.Node<GameScene>("GameScene");
            var paper = s.Node<AnimationPlayer>("NewspaperScene/AnimationPlayer");
            // The paper starts down, so this call raises it and picks an article.
            scene.NewspaperDown();
            Assert.Equal("Newspaper_Up_ani", paper.CurrentAnimation);
            Assert.NotEqual(0, GameData.Instance.CurrentArticleId);
            s.Wait(3);

            int first = GameData.Instance.CurrentArticleId;
            // A raised paper goes down and, after about a second, rises again with a different
            // article.
            scene.NewspaperDown();
            Assert.Equal("Newspaper_Down_ani", paper.CurrentAnimation);
            s.Wait(1.1);
            Assert.Equal("Newspaper_Up_ani", paper.CurrentAnimation);
            Assert.NotEqual(first, GameData.Instance.CurrentArticleId);

            s.Wait(0.5);
            // Called 0.5 seconds into the rise, the paper keeps rising and lowers only once the
            // rise ends.
            scene.NewspaperDown();
            Assert.Equal("Newspaper_Up_ani", paper.CurrentAnimation);
            s.Wait(0.6);
            Assert.Equal("Newspaper_Down_ani", paper.CurrentAnimation);
            s.Wait(0.3);
            // Called during the fall, the fall goes on and the paper rises right after it without
            // another call.
            scene.NewspaperDown();
            Assert.Equal("Newspaper_Down_ani", paper.CurrentAnimation);
            s.Wait(0.8);
            Assert.Equal("Newspaper_Up_ani", paper.CurrentAnimation);
            Assert.True(scene.newspaperIsUp);
            // The wait while it was lowering left no second watcher: the next rise still ends in the fall.
            s.Wait(0.3);
            scene.NewspaperDown();
            s.Wait(0.8);
            Assert.Equal("Newspaper_Down_ani", paper.CurrentAnimation);
        }

        [Theory]
        [InlineData(5, "Reputation change: +5%")]
        [InlineData(0, "Reputation change: 0%")]
        [InlineData(-5, "Reputation change: -5%")]
        public void MonthlyReportShowsTheMonthsFiguresAndStory(int change, string line)
        {
            using var s = Desk();
            var data = GameData.Instance;
            (data.monthNow, data.yearNow, data.acceptedArticlesThisMonth, data.acceptedCorrectly) = (3, 2, 4, 3);
            (data.currentMoneyAmount, data.expenses, data.reputationChange, data.currentReputation) = (12345, 40000, change, 61);
            (data.flavourH, data.flavour1, data.flavour2, data.flavour3) = ("H", "one", "two", "three");
            var reader = s.Node<MonthlyReportReader>("MonthlyReportScene/MonthlyReportReader");
            const string report = "MonthlyReportScene/MonthlyReportReader/";
            // March follows from month 3. The sign appears for a rise but not for zero, and the
            // balance is copied from current money.
            reader.OnReportFirstCalled();
            Assert.Equal("[b]Monthly report:[/b] March, Year 2", s.Text(report + "MonthYear"));
            Assert.Equal("Accepted articles: 4, correctly 3", s.Text(report + "AcceptedArticles"));
            Assert.Equal("[u]Month Expenses: $40000[/u]", s.Text(report + "Expenses"));
            Assert.Equal(line, s.Text(report + "ReputationChange"));
            Assert.Equal("Current reputation: 61%", s.Text(report + "ReputationCurrent"));
            Assert.Equal(12345, data.balance);
            // Next replaces the figures with the story: the header and three flavour sentences
            // separated by blank lines. It also swaps the Next button for Back.
            reader.OnNextPressed();
            Assert.Equal("H\none\n\ntwo\n\nthree", s.Text(report + "MonthlyReportStory"));
            Assert.True(s.Node<Button>(Session.Buttons + "/ReportButtonContainer/Back").Visible);
            Assert.False(s.Node<Button>(Session.Buttons + "/ReportButtonContainer/Next").Visible);
        }

        /// <summary>
        /// The lowercase money reason and the capitalised Reputation reason pick different texts.
        /// An empty name drops the placeholder together with its surrounding commas.
        /// </summary>
        [Theory]
        [InlineData("money", "Anna", "The former CEO, Anna, has been spotted")]
        [InlineData("Reputation", "Anna", "The practices of the former CEO, Anna, stood")]
        [InlineData("money", "", "The former CEO has been spotted living on the street")]
        public void TrashTalkTimesNamesThePlayerOrDropsThePlaceholder(string reason, string name, string expected)
        {
            using var s = Desk();
            GameData.Instance.playerName = name;
            s.Node<TTT>("GameScene/TrashTalkTimes").SetText(reason);
            Assert.Contains(expected, s.Text("GameScene/TrashTalkTimes/PaperText"));
            Assert.DoesNotContain("{playerName}", s.Text("GameScene/TrashTalkTimes/PaperText"));
        }
    }
}
