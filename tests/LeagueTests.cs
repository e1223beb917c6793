/*
 * Checks the league on the one shared game in two ways. LeagueRuleTests calls League, Match and
 * ClubManager directly and resets the clubs and the career around each test. LeagueScreenTests
 * reaches the same league through its menus, pressing pad buttons and waiting on frames. Two
 * helpers are shared: PlayHumanGame, which reports the human club's games instead of playing them,
 * and Digest, whose text compares whole league states. The league lives in statics, so each test
 * starts from LoadDefaultClubs and League.Init or from an empty saves folder, and Dispose leaves
 * the game as the next test expects it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using PRIRATIX;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The rules the league rests on, on the game's own classes: the schedule read from the CSV,
    /// simulated games and their stats, standings, the playoffs and the career's save format.
    /// </summary>
    [Collection("Game")]
    public class LeagueRuleTests : IDisposable
    {
        /// <summary>
        /// Taking the collection fixture makes xUnit build the shared game before any test here
        /// runs. Each test then starts from the default clubs and a new career made by League.Init.
        /// </summary>
        public LeagueRuleTests(GameFixture game)
        {
            ClubManager.LoadDefaultClubs();
            League.Init();
        }

        public void Dispose()
        {
            // Reloads the default clubs after tests that changed ratings, colours, skins or which
            // club is human.
            ClubManager.LoadDefaultClubs();
        }

        static Club ClubNamed(string city)
        {
            // Matches on the start of the club's name, so the city is enough. First throws if no
            // club starts with it.
            return ClubManager.Clubs.First(c => c.Name.StartsWith(city));
        }

        [Fact]
        public void NewCareerSplitsTheClubsEastAndWestAndReadsTheScheduleFromTheCsvWithRatedClubs()
        {
            // Each pool is compared by city and sorted, so the check does not rest on how a fresh
            // career orders its standings.
            Assert.Equal(new[] { "Boston", "Buffalo", "Philadelphia", "Rochester", "Toronto" }, League.Pools[0].GetStandingsAsClubList().Select(c => c.Name.Split(' ')[0]).OrderBy(n => n));
            Assert.Equal(new[] { "Calgary", "Colorado", "Edmonton", "Minnesota", "Washington" }, League.Pools[1].GetStandingsAsClubList().Select(c => c.Name.Split(' ')[0]).OrderBy(n => n));

            string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Content", "Schedule.csv"));
            // There is one match per CSV row, in row order. Cell 0 is the home city and cell 2 the
            // visitor's, so a row whose first and third cells are Boston and Toronto must be
            // Boston at home to Toronto.
            Assert.Equal(lines.Length, League.Sched.AllMatches.Count);
            for (int i = 0; i < lines.Length; i++)
            {
                Match match = League.Sched.AllMatches[i];
                string[] cells = lines[i].Split(',');
                Assert.Equal(cells[0] + " " + cells[2], match.HomeTeam.Name.Split(' ')[0] + " " + match.VisitorTeam.Name.Split(' ')[0]);
                Assert.False(match.IsCompleted());
            }
            // Before the playoffs, the current schedule is the regular season's own object.
            Assert.Same(League.Sched, League.RegularSeasonSchedule);

            // Every club is rated from its players' skills, as a loaded career's clubs are.
            foreach (Club club in ClubManager.Clubs)
            {
                // The rating is the players' summed skills over five per player, truncated. Ten
                // players whose skills total 3127 give 3127 / 50 = 62.54, so 62.
                Assert.Equal((int)(club.Players.Sum(p => p.Skill.Sum()) / (club.Players.Count * 5f)), club.OverallRating);
            }
        }
        [Fact]
        public void ASimulatedSeasonPlaysEveryGameToAWinnerAndCreditsEachGoalAndAssistToThePlayers()
        {
            // Simulates ahead to the human club's next game. The asserts below expect this to
            // finish the whole schedule here.
            League.Sched.SimulateToNextHumanMatch();

            Assert.True(League.Sched.IsComplete());
            foreach (Match match in League.Sched.AllMatches)
            {
                Assert.True(match.IsCompleted());
                // No game ends tied, and the total goals are 5 × QuarterLength or one more. With a
                // QuarterLength of 3, that is 15 or 16.
                Assert.NotEqual(match.HomeScore, match.VisitorScore);
                Assert.InRange(match.HomeScore + match.VisitorScore, 5 * Options.QuarterLength, 5 * Options.QuarterLength + 1);
            }
            foreach (ClubStats cs in League.Pools.SelectMany(pool => pool.GetStandings()))
            {
                List<Match> games = League.Sched.GetClubMatches(cs.Club);
                // The standings must agree with the matches. Wins and losses are counted from
                // Winner and Loser, and goals for and against from whichever side the club played.
                Assert.Equal(games.Count(m => m.Winner == cs.Club), cs.Wins);
                Assert.Equal(games.Count(m => m.Loser == cs.Club), cs.Losses);
                Assert.Equal(games.Sum(m => m.HomeTeam == cs.Club ? m.HomeScore : m.VisitorScore), cs.GoalsFor);
                Assert.Equal(games.Sum(m => m.HomeTeam == cs.Club ? m.VisitorScore : m.HomeScore), cs.GoalsAgainst);
                // A club's players' goals add up to its goals for, and so do their assists.
                Assert.Equal(cs.GoalsFor, cs.Club.Players.Sum(p => p.SeasonStats.Goals));
                Assert.Equal(cs.GoalsFor, cs.Club.Players.Sum(p => p.SeasonStats.Assists));
            }

            // Goals go by the cubed ratings: a club rated 90 beats one rated 30 home or away.
            Club strong = ClubNamed("Toronto"), weak = ClubNamed("Calgary");
            // The ratings are set far apart by hand, so the stronger club must win all ten games.
            strong.OverallRating = 90;
            weak.OverallRating = 30;
            for (int i = 0; i < 10; i++)
            {
                // Even i puts the weak club at home and odd i the strong one, so five games are
                // tested each way. The third argument differs for each match, from 100 up.
                Match match = i % 2 == 0 ? new Match(League.GetClubStats(weak), League.GetClubStats(strong), 100 + i) : new Match(League.GetClubStats(strong), League.GetClubStats(weak), 100 + i);
                match.Simulate();
                Assert.Same(strong, match.Winner);
            }
        }

        [Fact]
        public void StandingsRankByPointsThenGoalRatioThenTheHumanClub()
        {
            ClubStats toronto = League.GetClubStats(ClubNamed("Toronto")), buffalo = League.GetClubStats(ClubNamed("Buffalo")),
                rochester = League.GetClubStats(ClubNamed("Rochester")), boston = League.GetClubStats(ClubNamed("Boston")),
                philadelphia = League.GetClubStats(ClubNamed("Philadelphia"));
            toronto.Club.IsHumanControlled = true;
            // These five reported games give Boston 2-0 (12:10), Rochester 1-0 (9:1), Toronto 1-1
            // (10:10), Buffalo 1-1 (8:8) and Philadelphia 0-3 (7:17).
            new Match(boston, toronto, 0).Report(6, 5);
            new Match(buffalo, boston, 1).Report(5, 6);
            new Match(rochester, philadelphia, 2).Report(9, 1);
            new Match(philadelphia, buffalo, 3).Report(2, 3);
            new Match(toronto, philadelphia, 4).Report(5, 4);

            // Rochester ranks above Toronto and Buffalo on goal ratio, 9 against 1. Toronto and
            // Buffalo also tie on ratio, so the human club, Toronto, ranks first of the two.
            Assert.Equal(new[] { boston, rochester, toronto, buffalo, philadelphia }, League.Pools[0].GetStandings());
            Assert.Equal(new[] { 2, 0, 12, 10 }, new[] { boston.Wins, boston.Losses, boston.GoalsFor, boston.GoalsAgainst });
            // One win in two games is printed with three decimals.
            Assert.Equal("0.500", toronto.WinningPercentageString);
        }

        /// <summary>
        /// Reports the human club's next game as 6-5 to the side that should win. At home a win is
        /// 6:5, and away a win is 5:6. It then counts the game and lets the league move on as it
        /// does after a played one.
        /// </summary>
        internal static void PlayHumanGame(bool win)
        {
            Match match = League.Sched.GetNextHumanControlledMatch();
            bool home = match.HomeTeam.IsHumanControlled;
            match.Report(home == win ? 6 : 5, home == win ? 5 : 6);
            League.HumanGames++;
            League.OnHumanMatchOver();
        }

        [Fact]
        public void PlayoffsSeedOneAgainstFourAndTwoAgainstThreeThenPlayOnToTheFinalAfterTheHumanClubIsOut()
        {
            Club human = ClubNamed("Boston");
            human.IsHumanControlled = true;
            // Boston wins every game, so it ends the season first in the east.
            while (League.Round == 0)
            {
                PlayHumanGame(true);
            }

            Assert.Equal(9, League.HumanGames);
            Assert.Equal("Playoffs Round 1", League.RoundDescription);
            List<Match> playoffs = League.Sched.AllMatches;
            // There are seven playoff games: four first-round games at 0 to 3, the semi-finals at
            // 4 and 5, and the final at 6.
            Assert.Equal(7, playoffs.Count);
            for (int pool = 0; pool < 2; pool++)
            {
                List<Club> seeds = League.Pools[pool].GetStandingsAsClubList();
                // In each pool, seed 1 hosts seed 4 and seed 2 hosts seed 3. Games 0 and 1 are the
                // east's, and games 2 and 3 the west's.
                Assert.Equal(new[] { seeds[0], seeds[3], seeds[1], seeds[2] }, new[] { playoffs[2 * pool].HomeTeam, playoffs[2 * pool].VisitorTeam, playoffs[2 * pool + 1].HomeTeam, playoffs[2 * pool + 1].VisitorTeam });
            }
            Assert.Same(human, playoffs[0].HomeTeam);
            // The later rounds exist from the start but have no club stats until the earlier
            // rounds fill them.
            Assert.True(playoffs.Skip(4).All(m => m.HomeTeamStats == null) && playoffs[6].IsChampionship);

            PlayHumanGame(true);
            Assert.Equal("Playoff Semi-Finals", League.RoundDescription);
            Assert.True(playoffs.Take(4).All(m => m.IsCompleted()));
            // Semi-final 4 pairs the east winners (the human club and the winner of game 1).
            // Semi-final 5 pairs the west winners of games 2 and 3.
            Assert.Equal(new[] { human, playoffs[1].Winner, playoffs[2].Winner, playoffs[3].Winner }, new[] { playoffs[4].HomeTeam, playoffs[4].VisitorTeam, playoffs[5].HomeTeam, playoffs[5].VisitorTeam });

            // Losing the semi-final ends the human club's run, yet the final is still played to
            // close the season.
            PlayHumanGame(false);
            Assert.True(League.SeasonOver);
            Assert.Equal("End of Season", League.RoundDescription);
            Assert.Equal(new[] { playoffs[4].Winner, playoffs[5].Winner }, new[] { playoffs[6].HomeTeam, playoffs[6].VisitorTeam });
            Assert.True(playoffs[6].IsCompleted() && playoffs[6].Winner != human);
        }

        internal static string Digest()
        {
            // Builds a text fingerprint of the career, compared before and after a save or load.
            // It covers the round, each club's fields, players and line-up, the standings and
            // every match.
            StringBuilder text = new StringBuilder(League.Round + " " + League.HumanGames + " " + League.RoundDescription + "\n");
            foreach (Club club in ClubManager.Clubs)
            {
                text.Append(club.ID + club.Name + club.IsHumanControlled + club.HomeColor1 + club.HomeColor2 + club.VisitorColor1 + club.VisitorColor2 + club.OverallRating + "\n");
                foreach (ClubPlayer p in club.Players)
                {
                    text.Append(p.FullName + p.Number + p.Position + p.IsDarkSkinned + string.Join("/", p.Skill) + " " + p.SeasonStats.Goals + "+" + p.SeasonStats.Assists + ",");
                }
                // GetLine(2) adds one line-up to the text, as player numbers.
                text.Append(string.Join(",", club.GetLine(2).Select(p => p.Number)) + "\n");
            }
            foreach (ClubStats cs in League.Pools.SelectMany(pool => pool.GetStandings()))
            {
                text.Append(cs.Club.Name + cs.Wins + "-" + cs.Losses + " " + cs.GoalsFor + ":" + cs.GoalsAgainst + "\n");
            }
            // During the season Sched and RegularSeasonSchedule are one object, so its matches
            // appear twice; in the playoffs both schedules are listed. The null-conditional names
            // cover playoff matches whose teams are not yet known.
            foreach (Match m in League.Sched.AllMatches.Concat(League.RegularSeasonSchedule.AllMatches))
            {
                text.Append(m.HomeTeam?.Name + m.VisitorTeam?.Name + m.IsCompleted() + m.HomeScore + ":" + m.VisitorScore + m.IsChampionship + "\n");
            }
            return text.ToString();
        }

        static void AssertRoundTrip()
        {
            // Writes and reads through the static Filer writer and reader on one memory stream.
            string before = Digest();
            MemoryStream stream = new MemoryStream();
            Filer.BinaryWriter = new BinaryWriter(stream);
            League.BinaryWrite();
            // Rewinds the stream so BinaryRead starts at the first byte written.
            stream.Position = 0;
            Filer.BinaryReader = new BinaryReader(stream);
            League.BinaryRead();
            // Reading must consume every byte written, so the writer and the reader agree on the
            // length of the format.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Equal(before, Digest());
        }

        [Fact]
        public void ACareerWrittenAndReadBackIsTheSameLeagueInTheSeasonAndInThePlayoffsAndPlaysOn()
        {
            // A pink colour and one changed skin, which the default career does not have, make the
            // digest show whether such edits survive the save.
            ClubNamed("Boston").IsHumanControlled = true;
            ClubNamed("Calgary").HomeColor1 = Color.Pink;
            ClubNamed("Calgary").Players[3].IsDarkSkinned = true;
            PlayHumanGame(true);
            PlayHumanGame(false);
            // The first check is mid-season, after a win and a loss.
            AssertRoundTrip();

            // Round 2 is the semi-finals, reached by winning, so the second check covers a saved
            // playoff schedule.
            while (League.Round < 2)
            {
                PlayHumanGame(true);
            }
            AssertRoundTrip();

            while (!League.SeasonOver)
            {
                PlayHumanGame(true);
            }
            // Match 6 is the final. Boston winning it after the reload shows that the loaded
            // playoffs still play on.
            Assert.Equal("Boston", League.Sched.AllMatches[6].Winner.Name.Split(' ')[0]);
        }
    }

    /// <summary>
    /// The league's jobs through its screens, from the main menu, with pad One and the trial set
    /// to paid. Careers are written as real files under a fresh XDG_DATA_HOME.
    /// </summary>
    [Collection("Game")]
    public class LeagueScreenTests : IDisposable
    {
        /// <summary>
        /// This is one folder per test process under the temp directory, set as XDG_DATA_HOME so
        /// careers are written there.
        /// </summary>
        static readonly string Saves = Path.Combine(Path.GetTempPath(), "league-tests-" + Environment.ProcessId);
        readonly GameFixture game;

        public LeagueScreenTests(GameFixture game)
        {
            this.game = game;
            // The variable is set before anything writes, and the folder is wiped so each test
            // starts with no saved careers.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Saves);
            if (Directory.Exists(Saves))
            {
                Directory.Delete(Saves, true);
            }
            // Sets paid mode, then goes from whatever screen the last test left to an active main
            // menu.
            GameFixture.SetTrial(false);
            ToMainMenu();
        }

        public void Dispose()
        {
            // Leaves a main menu opened in the trial, as the other tests expect it.
            ToMainMenu();
            OpenCareers();
            GameFixture.SetTrial(true);
            ToMainMenu();
            ClubManager.LoadDefaultClubs();
        }

        Menu Top
        {
            // The cast throws unless the top screen is a Menu. Callers check the type first or
            // have waited for one.
            get { return (Menu)game.Top; }
        }

        void Await<T>()
        {
            // Waits up to 600 frames for a screen of type T to be on top and active, so the
            // presses that follow reach it.
            game.Until(() => game.Top is T && Top.IsActive());
        }

        void ToMainMenu()
        {
            // Takes at most 20 steps back. The league hub leaves through its back button, the
            // start menu goes on with A, and any other active menu backs out with B. The 30 frames
            // after each step let the screen change finish.
            for (int i = 0; i < 20 && !(game.Top is MainMenu && Top.IsActive()); i++)
            {
                if (game.Top is LeagueMenu && Top.IsActive())
                    Pick("OnBack");
                else if (game.Top is Menu && Top.IsActive())
                    game.Press(game.Top is StartMenu ? Buttons.A : Buttons.B);
                game.Frames(30);
            }
            // Fails the test if the main menu was not reached.
            Await<MainMenu>();
        }

        /// <summary>
        /// Steps down the menu to the button bound to the callback, and presses A on it.
        /// </summary>
        void Pick(string callback)
        {
            // Walks down at most 20 items. If no item has the callback, A is still pressed on
            // whatever is selected.
            for (int i = 0; i < 20 && Top.SelectedObject.CallBackFunctionName != callback; i++)
            {
                game.Press(Buttons.DPadDown);
            }
            game.Press(Buttons.A);
        }

        string[] Slots()
        {
            int first = Top.MenuObjects.IndexOf(Top.GetItemByID(2));
            // The six save slots are the labels from the one with ID 2 on. Each reads, for
            // example, "Toronto Lacrosse 0 games" or "-EMPTY- ---".
            return Top.MenuObjects.Skip(first).Take(6).Select(o => ((DoubleLabel)o).CaptionLeft + " " + ((DoubleLabel)o).CaptionRight).ToArray();
        }

        void OpenCareers()
        {
            Pick("OnLeague");
            Await<LoadGameMenu>();
            game.Frames(3);
        }

        string Caption(int id)
        {
            // Throws unless the item with that ID is a Label.
            return ((Label)Top.GetItemByID(id)).Caption;
        }

        void AwaitHub()
        {
            // The hub counts only once it is on top, active and has nothing left to save, so a
            // test going on from here sees the career already written.
            game.Until(() => game.Top is LeagueMenu && Top.IsActive() && !SaveGame.NeedSaving);
        }

        /// <summary>
        /// Starts a new career on the slot with the first club, up to the saved hub.
        /// </summary>
        void NewCareer(int slot = 0)
        {
            OpenCareers();
            // Slot N is N presses down from the first. On the club picker, A takes the club shown
            // first, which is Toronto among the default clubs.
            for (int i = 0; i < slot; i++)
            {
                game.Press(Buttons.DPadDown);
            }
            game.Press(Buttons.A);
            Await<PickTeamsMenu>();
            game.Press(Buttons.A);
            AwaitHub();
        }

        [Fact]
        public void LeagueEntryChoosesTheDeviceListsSixSlotsStartsACareerAndDeletesOneOnlyAfterYes()
        {
            // Resets the storage device choice, so entering the league must choose one again.
            SaveGame.ResetDevices();
            OpenCareers();
            Assert.True(SaveGame.DeviceReady());
            // With a fresh saves folder, all six slots are empty.
            Assert.Equal(Enumerable.Repeat("-EMPTY- ---", 6), Slots());
            game.Press(Buttons.A);
            Await<PickTeamsMenu>();
            game.Press(Buttons.A);
            AwaitHub();
            Pick("OnBack");
            Await<MainMenu>();

            OpenCareers();
            // The new career shows its club and zero games in slot 0.
            Assert.Equal("Toronto Lacrosse 0 games", Slots()[0]);
            game.Press(Buttons.X);
            Await<DialogBox>();
            // X asks before deleting, and B in the dialog keeps the career.
            game.Press(Buttons.B);
            Await<LoadGameMenu>();
            Assert.Equal("Toronto Lacrosse 0 games", Slots()[0]);
            game.Press(Buttons.X);
            Await<DialogBox>();
            // A confirms, and the slot empties.
            game.Press(Buttons.A);
            Await<LoadGameMenu>();
            Assert.Equal("-EMPTY- ---", Slots()[0]);
            game.Press(Buttons.B);
            Await<MainMenu>();
            // Reopening reads the slots back from storage, which shows the deletion was saved.
            OpenCareers();
            Assert.Equal(Enumerable.Repeat("-EMPTY- ---", 6), Slots());
        }
        [Fact]
        public void ANewCareerWithThePickedClubOpensTheHubIsSavedAndLoadsBackAsTheSameLeague()
        {
            OpenCareers();
            // Selects slot 1, and DPadRight moves the club picker from Toronto to Buffalo.
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            Await<PickTeamsMenu>();
            game.Press(Buttons.DPadRight);
            game.Press(Buttons.A);
            AwaitHub();
            Assert.Equal("Buffalo Lacrosse", League.GetHumanClub().Name);
            Assert.Equal(new[] { "Regular Season", "Record: 0-0" }, new[] { Caption(2), Caption(3) });
            Match next = League.Sched.GetNextHumanControlledMatch();
            // Caption 4 says "vs" for a home game and "at" for an away one.
            Assert.Equal("Next Game: " + (next.HomeTeam.IsHumanControlled ? "vs " + next.VisitorTeam.Name : "at " + next.HomeTeam.Name), Caption(4));
            string career = LeagueRuleTests.Digest();
            Pick("OnBack");
            Await<MainMenu>();

            // Resetting the league in memory first means the digest can only match if the career
            // is read from its file.
            ClubManager.LoadDefaultClubs();
            League.Init();
            OpenCareers();
            Assert.Equal("Buffalo Lacrosse 0 games", Slots()[1]);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            AwaitHub();
            Assert.Equal(career, LeagueRuleTests.Digest());
        }

        [Fact]
        public void PlayingTheNextGameReportsItsResultSimulatesTheOtherGamesBeforeTheNextOneAndSaves()
        {
            NewCareer();
            Match played = League.Sched.GetNextHumanControlledMatch();
            Pick("OnStartGame");
            Await<PickSidesMenu>();
            // DPadLeft on the side picker, then A; the options screen then starts the match.
            game.Press(Buttons.DPadLeft);
            game.Press(Buttons.A);
            Await<OptionsMenu>();
            Pick("OnStartGame");
            // Starting a match can take many frames, so this waits up to 3000 for GamePlay with
            // its clock running.
            game.Until(() => MainGame.ActiveGameScreens.OfType<GamePlay>().Any() && !MatchState.ClockStopped, 3000);
            Assert.Same(played, MatchState.CurrentMatch);

            // Match play is the exhibition's: here the last quarter's clock runs out with home ahead.
            GamePlay.Get().HomeTeam.Score = 3;
            GamePlay.Get().VisitorTeam.Score = 1;
            MatchState.Quarter = 4;
            MatchState.TimeLeft = 0.01f;
            game.Until(() => game.Top is PostGameMenu && Top.IsActive(), 3000);
            game.Press(Buttons.A);
            AwaitHub();

            Assert.True(played.IsCompleted());
            Assert.Equal(new[] { 3, 1 }, new[] { played.HomeScore, played.VisitorScore });
            // The home side won 3-1, so the record depends on which side the human club played.
            Assert.Equal(played.HomeTeam.IsHumanControlled ? "Record: 1-0" : "Record: 0-1", Caption(3));
            List<Match> season = League.Sched.AllMatches;
            int next = season.IndexOf(League.Sched.GetNextHumanControlledMatch());
            // The next human game comes later in the schedule, every match before it is done and
            // none after it: the other clubs' games up to it were simulated.
            Assert.True(next > season.IndexOf(played) && season.Take(next).All(m => m.IsCompleted()) && !season.Skip(next).Any(m => m.IsCompleted()));
            Pick("OnBack");
            Await<MainMenu>();
            OpenCareers();
            // The slot's game count rose to 1, so the career was saved after the match.
            Assert.Equal("Toronto Lacrosse 1 games", Slots()[0]);
        }
        /// <summary>
        /// Wins the human club's games until done, as reported matches, and lets the hub save.
        /// </summary>
        void PlayUntil(Func<bool> done)
        {
            while (!done())
            {
                LeagueRuleTests.PlayHumanGame(true);
            }
            // Setting NeedSaving makes AwaitHub wait until the hub has written the career.
            SaveGame.NeedSaving = true;
            AwaitHub();
        }

        string[] Column(GridMenuItem grid, int column)
        {
            // Skips the header row. For example, column 2 of the leaders grid holds goals.
            return grid.Cells.Skip(1).Select(row => row[column].Contents).ToArray();
        }

        [Fact]
        public void StandingsShowEastAndWestInOrderAndStatsLeadersRankGoalsAssistsAndPointsByScope()
        {
            NewCareer();
            // Three wins give the pools some results to rank.
            PlayUntil(() => League.HumanGames == 3);
            Pick("OnStandings");
            Await<LeagueStandingsMenu>();
            for (int pool = 0; pool < 2; pool++)
            {
                GridMenuItem grid = (GridMenuItem)Top.GetItemByID(pool + 1);
                List<ClubStats> standings = League.Pools[pool].GetStandings();
                // Row 0 carries the pool's name. The rows after it follow GetStandings by name,
                // wins and losses.
                Assert.Equal(pool == 0 ? "East" : "West", grid.Cells[0][0].Contents);
                Assert.Equal(standings.Select(cs => cs.Club.Name + " " + cs.Wins + " " + cs.Losses), grid.Cells.Skip(1).Select(row => row[0].Contents + " " + row[1].Contents + " " + row[2].Contents));
            }
            // Adds one to skip the header row.
            int human = League.Pools[0].GetStandings().FindIndex(cs => cs.Club.IsHumanControlled) + 1;
            Assert.Equal(Color.DarkRed, ((GridMenuItem)Top.GetItemByID(1)).Cells[human][0].BackColor);
            // human % 5 + 1 is always another of rows 1 to 5: row 5 gives row 1, and row 2 gives
            // row 3.
            Assert.NotEqual(Color.DarkRed, ((GridMenuItem)Top.GetItemByID(1)).Cells[human % 5 + 1][0].BackColor);
            game.Press(Buttons.B);
            AwaitHub();

            Pick("OnStats");
            Await<LeagueStatsMenu>();
            GridMenuItem leaders = (GridMenuItem)Top.GetItemByID(5);
            IEnumerable<ClubPlayer> players = ClubManager.Clubs.SelectMany(c => c.Players);
            Func<ClubPlayer, int>[] categories = { p => p.SeasonStats.Goals, p => p.SeasonStats.Assists, p => p.SeasonStats.Points };
            for (int category = 0; category < 3; category++)
            {
                // Columns 2, 3 and 4 hold goals, assists and points. Each DPadRight changes the
                // ranked category, and its column must show the league's top ten values for it.
                Assert.Equal(players.Select(categories[category]).OrderByDescending(n => n).Take(10).Select(n => n.ToString()), Column(leaders, category + 2));
                game.Press(Buttons.DPadRight);
            }
            // Three presses bring the ranking round to goals again. Down moves to the scope row,
            // where each DPadRight narrows the list to the next pool, east then west.
            game.Press(Buttons.DPadDown);
            for (int pool = 0; pool < 2; pool++)
            {
                game.Press(Buttons.DPadRight);
                HashSet<string> clubs = League.Pools[pool].GetStandingsAsClubList().Select(c => c.ShortName).ToHashSet();
                // Every leader's team is a club of that pool, and the goals are that pool's top
                // ten.
                Assert.All(Column(leaders, 1), team => Assert.Contains(team, clubs));
                Assert.Equal(League.Pools[pool].GetStandingsAsClubList().SelectMany(c => c.Players).Select(p => p.SeasonStats.Goals).OrderByDescending(n => n).Take(10).Select(n => n.ToString()), Column(leaders, 2));
            }
            game.Press(Buttons.B);
            AwaitHub();
        }

        string[] Bracket()
        {
            int first = Top.MenuObjects.IndexOf(Top.GetItemByID(1));
            // Reads fifteen bracket labels from ID 1. The first fourteen are team slots with a
            // score; the last is the champion, with a name only.
            return Top.MenuObjects.Skip(first).Take(15).Select((o, i) => ((DoubleLabel)o).CaptionLeft + (i < 14 ? " " + ((DoubleLabel)o).CaptionRight : "")).ToArray();
        }

        [Fact]
        public void ThePlayoffBracketFillsRoundByRoundThenTheSeasonEndsAndANewOneBegins()
        {
            NewCareer();
            Pick("OnPlayoffs");
            Await<PlayoffMenu>();
            // Before the playoffs every slot is " -" and the champion is blank.
            Assert.Equal(Enumerable.Repeat(" -", 14).Append(""), Bracket());
            game.Press(Buttons.B);
            AwaitHub();

            PlayUntil(() => League.Round > 0);
            Pick("OnPlayoffs");
            Await<PlayoffMenu>();
            List<Match> playoffs = League.Sched.AllMatches;
            // After the season, the first eight slots show the four first-round pairings by city
            // with no score yet. The semi-final and final slots stay empty.
            Assert.Equal(playoffs.Take(4).SelectMany(m => new[] { m.HomeTeam, m.VisitorTeam }).Select(c => c.Name.Split(' ')[0] + " -").Concat(Enumerable.Repeat(" -", 6)).Append(""), Bracket());
            game.Press(Buttons.B);
            AwaitHub();
            Assert.Equal("Playoffs Round 1", Caption(2));

            PlayUntil(() => League.SeasonOver);
            Pick("OnPlayoffs");
            Await<PlayoffMenu>();
            // Label 12 is the final's home team, here Toronto, with its score. Label 14 names the
            // champion.
            Assert.Equal("Toronto " + playoffs[6].HomeScore, Bracket()[12]);
            Assert.Equal("Toronto Lacrosse", Bracket()[14]);
            game.Press(Buttons.B);
            AwaitHub();
            // Nine wins and no losses; caption 4 is blank because there is no next game.
            Assert.Equal(new[] { "End of Season", "Regular Season: 9-0", "" }, new[] { Caption(2), Caption(3), Caption(4) });

            // A new career started now begins at the regular season of its own.
            Pick("OnBack");
            Await<MainMenu>();
            // The second career goes in slot 1, so the finished one in slot 0 stays.
            NewCareer(1);
            Assert.Equal(new[] { "Regular Season", "Record: 0-0" }, new[] { Caption(2), Caption(3) });
            Pick("OnBack");
            Await<MainMenu>();

            OpenCareers();
            game.Press(Buttons.A);
            AwaitHub();
            // Loaded back, the first career is still at the end of its season.
            Assert.Equal("End of Season", Caption(2));
            // Starting a game at the end of the season begins a new season. It is back on the
            // regular schedule, with no games played and every player's points at zero.
            Pick("OnStartGame");
            AwaitHub();
            Assert.Equal(new[] { "Regular Season", "Record: 0-0" }, new[] { Caption(2), Caption(3) });
            Assert.Same(League.RegularSeasonSchedule, League.Sched);
            Assert.True(League.Sched.AllMatches.All(m => !m.IsCompleted()));
            Assert.True(ClubManager.Clubs.SelectMany(c => c.Players).All(p => p.SeasonStats.Points == 0));
        }
        /// <summary>
        /// Types a line on the keyboard stand-in (standard input) for the button bound to callback.
        /// </summary>
        void Type(string callback, string text)
        {
            TextReader stdin = Console.In;
            // The name prompt reads a line from standard input, so the text goes in before the
            // press and the previous input is put back after it.
            Console.SetIn(new StringReader(text + "\n"));
            Pick(callback);
            Console.SetIn(stdin);
        }

        /// <summary>
        /// Reads the career back from its slot file, over a league set back to the default clubs.
        /// </summary>
        Club ReloadHumanClub()
        {
            // The defaults are loaded first, so anything that differs after LoadCurrentGame came
            // from the file.
            ClubManager.LoadDefaultClubs();
            League.Init();
            SaveGame.LoadCurrentGame();
            return League.GetHumanClub();
        }

        [Fact]
        public void EditTeamCyclesTheClubsAndSavesNewColoursAndANameTypedOnTheKeyboardWithTheCareer()
        {
            NewCareer();
            Pick("OnEdit");
            Await<EditTeamMenu>();
            Assert.Equal("Toronto Lacrosse", Caption(2));
            // RightShoulder steps to the next club and LeftTrigger back, so Buffalo follows
            // Toronto.
            game.Press(Buttons.RightShoulder);
            Assert.Equal("Buffalo Lacrosse", Caption(2));
            game.Press(Buttons.LeftTrigger);
            Assert.Equal("Toronto Lacrosse", Caption(2));

            Color before = League.GetHumanClub().HomeColor1;
            // DPadRight moves colour selector 3 to another colour.
            game.Press(Buttons.DPadRight);
            Color picked = ((ColorSelector)Top.GetItemByID(3)).SelectedColor;
            Assert.NotEqual(before, picked);
            // Moving to another club and back keeps the edit.
            game.Press(Buttons.RightShoulder);
            game.Press(Buttons.LeftShoulder);
            Assert.Equal(picked, ((ColorSelector)Top.GetItemByID(3)).SelectedColor);
            Type("OnChangeName", "Toronto Thunder");
            Assert.Equal("Toronto Thunder", Caption(2));
            game.Press(Buttons.B);
            AwaitHub();

            // Reloaded from the saved file, the name and the colour survive.
            Club club = ReloadHumanClub();
            Assert.Equal(new object[] { "Toronto Thunder", picked }, new object[] { club.Name, club.HomeColor1 });
        }

        [Fact]
        public void EditRosterChangesAPlayersNameNumberSkillAndSkinStepsToTheNextPlayerAndSavesWithTheCareer()
        {
            NewCareer();
            Pick("OnEdit");
            Await<EditTeamMenu>();
            Pick("OnEditRoster");
            Await<EditRosterMenu>();
            ClubPlayer player = League.GetHumanClub().Players[0];
            // These values are read before the edits, to compare with the values after them.
            int count = League.GetHumanClub().Players.Count, number = player.Number, speed = (int)player.Skill[0];
            bool dark = player.IsDarkSkinned;
            Assert.Equal(new[] { "Player 1 of " + count, player.FullName }, new[] { Caption(4), Caption(2) });

            // "Sam" replaces the first name. Two downs and a left lower the number by one; one
            // more down and a left lower the first skill by one. OnChangeColor then flips the
            // skin.
            Type("OnChangeName", "Sam");
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadLeft);
            game.Press(Buttons.DPadDown);
            game.Press(Buttons.DPadLeft);
            Pick("OnChangeColor");
            Assert.Equal(new object[] { "Sam", number - 1, speed - 1, !dark }, new object[] { player.FirstName, player.Number, (int)player.Skill[0], player.IsDarkSkinned });
            // The rating caption shows the player's truncated average skill, recomputed after the
            // skill change.
            Assert.Equal("Overall Rating: " + (int)player.GetAverageSkill(), Caption(5));

            // RightTrigger steps to the next player.
            game.Press(Buttons.RightTrigger);
            Assert.Equal(new[] { "Player 2 of " + count, League.GetHumanClub().Players[1].FullName }, new[] { Caption(4), Caption(2) });
            game.Press(Buttons.B);
            Await<EditTeamMenu>();
            // Backing out to the hub saves the roster with the career.
            game.Press(Buttons.B);
            AwaitHub();

            ClubPlayer saved = ReloadHumanClub().Players[0];
            Assert.Equal(new object[] { "Sam " + player.LastName, number - 1, speed - 1, !dark }, new object[] { saved.FullName, saved.Number, (int)saved.Skill[0], saved.IsDarkSkinned });
        }
        [Fact]
        public void ACorruptSaveSlotFileListsSixEmptySlotsAndANewCareerSavesOverIt()
        {
            NewCareer();
            Pick("OnBack");
            Await<MainMenu>();
            // Three stray bytes replace the save-slot list. Single also asserts that there is
            // exactly one such file under the saves folder.
            File.WriteAllBytes(Directory.GetFiles(Saves, "SaveSlots.txt", SearchOption.AllDirectories).Single(), new byte[] { 1, 2, 3 });
            OpenCareers();
            // An unreadable list shows as six empty slots and does not fail.
            Assert.Equal(Enumerable.Repeat("-EMPTY- ---", 6), Slots());
            game.Press(Buttons.B);
            Await<MainMenu>();

            NewCareer(1);
            Pick("OnBack");
            Await<MainMenu>();
            OpenCareers();
            // Saving slot 1 writes a new list, in which slot 0 stays empty: the earlier career is
            // not listed again.
            Assert.Equal(new[] { "-EMPTY- ---", "Toronto Lacrosse 0 games" }, Slots().Take(2));
        }
    }
}
