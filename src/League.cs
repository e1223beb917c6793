/*
 * Keeps season-wide league state in statics: two pools of five ClubStats, a regular-season
 * schedule read from a CSV, and Sched, the schedule currently being played. Round is 0 for the
 * regular season, 1 to 3 for playoff rounds, and 4 once the season is over. OnHumanMatchOver
 * advances Round and swaps Sched to a playoff schedule once the regular season completes.
 * BinaryWrite and BinaryRead mirror each other in order, and the playoff parts are present only
 * when Round is above zero.
 */
using PRIRATIX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public class League
    {
        public static Pool[] Pools = new Pool[2];

        public static int HumanGames = 0;

        public static Schedule Sched;
        public static Schedule RegularSeasonSchedule;

        //0 is regular season, higher values are playoff rounds
        public static int Round = 0;
        /// <summary>
        /// Indexed directly by Round, so Round must stay within 0 to 4.
        /// </summary>
        static string[] m_RoundDesc = { "Regular Season", "Playoffs Round 1", "Playoff Semi-Finals", "Playoff Finals", "End of Season" };

        /// <summary>
        /// The stats objects that the playoff schedule's matches refer to. They are saved and
        /// loaded only during playoffs, and BinaryRead passes them to FixPointers to relink loaded
        /// matches.
        /// </summary>
        private static List<ClubStats> m_PlayoffClubStats;

        /// <summary>
        /// Clears all club and player season stats and resets every regular-season match. It then
        /// points Sched back at the regular-season schedule.
        /// </summary>
        public static void NewSeason()
        {
            foreach (Pool pool in Pools)
            {
                foreach(ClubStats cs in pool.GetStandings())
                {
                    cs.Reset();
                    cs.Club.Players.ForEach(p => p.SeasonStats = new PlayerStats());
                }
            }

            Round = 0;

            foreach(Match match in RegularSeasonSchedule.AllMatches)
            {
                match.Reset();
            }

            Sched = RegularSeasonSchedule;
        }

        /// <summary>
        /// Write order: HumanGames, Round, clubs, both pools, playoff stats, current schedule,
        /// regular-season schedule. The two playoff-only items are skipped at Round 0, when Sched
        /// and RegularSeasonSchedule are the same object.
        /// </summary>
        public static void BinaryWrite()
        {
            Filer.BinaryWrite(HumanGames);
            Filer.BinaryWrite(Round);

            ClubManager.BinaryWrite();

            Pools[0].BinaryWrite();
            Pools[1].BinaryWrite();

            if (Round > 0)
            {
                Filer.BinaryWrite(m_PlayoffClubStats);
            }

            Sched.BinaryWrite();

            if (Round > 0)
            {
                RegularSeasonSchedule.BinaryWrite();
            }
        }

        public static void BinaryRead()
        {
            HumanGames = Filer.BinaryReadInt();
            Round = Filer.BinaryReadInt();

            ClubManager.BinaryRead();

            Pools[0] = Pool.BinaryRead();
            Pools[1] = Pool.BinaryRead();

            if (Round > 0)
            {
                m_PlayoffClubStats = Filer.BinaryReadList<ClubStats>();
            }

            Sched = Schedule.BinaryRead();

            // Loaded playoff matches are relinked to the playoff stats, and the last match is
            // re-marked as the championship. At Round 0 the regular-season schedule is simply
            // Sched.
            if (Round > 0)
            {
                Sched.FixPointers(m_PlayoffClubStats);
                Sched.AllMatches.Last().IsChampionship = true;

                RegularSeasonSchedule = Schedule.BinaryRead();
            }
            else
            {
                RegularSeasonSchedule = Sched;
            }

            // In both cases the regular-season schedule is relinked to the pool standings that
            // were just loaded.
            List<ClubStats> allClubStats = new List<ClubStats>();
            allClubStats.AddRange(Pools[0].GetStandings());
            allClubStats.AddRange(Pools[1].GetStandings());
            RegularSeasonSchedule.FixPointers(allClubStats);
        }

        public static void Init()
        {
            Round = HumanGames = 0;
            string[] poolRepresentative = { "Toronto", "Buffalo", "Rochester", "Boston", "Philadelphia" };
            string[] poolRepresentative2 = { "Calgary", "Minnesota", "Washington", "Colorado", "Edmonton" };

            Club[] allCLubs = ClubManager.Clubs;

            List<ClubStats> clubStats = new List<ClubStats>();
            // Each pool takes, for every listed city, the first club whose name starts with that
            // city. Five cities give five ClubStats per pool.
            foreach (string name in poolRepresentative)
            {
                Club club = null;
                foreach(Club c in allCLubs)
                {
                    if (c.Name.StartsWith(name))
                    {
                        club = c;
                        break;
                    }
                }

                Debug.ErrorHandler.Assert(club != null);

                clubStats.Add(new ClubStats(club));
            }

            Pools[0] = new Pool(clubStats, 0);

            clubStats = new List<ClubStats>();

            foreach (string name in poolRepresentative2)
            {
                Club club = null;
                foreach (Club c in allCLubs)
                {
                    if (c.Name.StartsWith(name))
                    {
                        club = c;
                        break;
                    }
                }

                Debug.ErrorHandler.Assert(club != null);

                clubStats.Add(new ClubStats(club));
            }

            Pools[1] = new Pool(clubStats, 1);

            Sched = new Schedule();

            Dictionary<string, ClubStats> clubStatsByCity = new Dictionary<string, ClubStats>();

            foreach (Pool pool in Pools)
            {
                foreach (ClubStats cs in pool.GetStandings())
                {
                    // The key is the first space-separated word of the club name, so a club named
                    // "Toronto X" is keyed "Toronto". Two clubs sharing a first word would make
                    // Dictionary.Add throw.
                    clubStatsByCity.Add(cs.Club.Name.Split(' ')[0], cs);
                }
            }

            Stream stream = TitleContainer.OpenStream("Content/Schedule.csv");

            Sched = new Schedule();

            using (StreamReader sr = new StreamReader(stream))
            {
                // Reads to the end of the stream. Column 0 and column 2 of each CSV line name the
                // two clubs by city key, and column 1 is not read.
                while(sr.Peek() >=0)
                {
                    string line = sr.ReadLine();
                    string[] lnSpt = line.Split(',');
                    Debug.ErrorHandler.Assert(clubStatsByCity.ContainsKey(lnSpt[0]));
                    Debug.ErrorHandler.Assert(clubStatsByCity.ContainsKey(lnSpt[2]));
                    Sched.AddMatch(clubStatsByCity[lnSpt[0]], clubStatsByCity[lnSpt[2]]);
                }
            }

            RegularSeasonSchedule = Sched;
        }

        public static bool SeasonOver { get { return Round >= 4; } }
        public static bool IsInPlayoffs { get { return Round > 0; } }

        /// <summary>
        /// Simulates computer matches up to the next human match, then advances. A completed
        /// regular season creates the playoffs and sets Round 1. Each later call raises Round and
        /// fills the next bracket slots while Round is below 4.
        /// </summary>
        public static void OnHumanMatchOver()
        {
            Sched.SimulateToNextHumanMatch();

            if (Round == 0 && Sched.IsComplete())
            {
                CreatePlayoffSchedule();

                Round = 1;
            }
            else if (Round > 0)
            {
                Round++;
                if (Round < 4)
                {
                    UpdatePlayoffSchedule();
                }
            }

            // If the human club has no further match, for example after elimination, this
            // recurses. The remaining rounds are played out until Round reaches 4.
            if (!SeasonOver && Sched.GetNextHumanControlledMatch() == null)
            {
                Sched.SimulateToNextHumanMatch();
                OnHumanMatchOver();
            }
        }

        /// <summary>
        /// The bracket is fixed by index. Matches 0 to 3 form round one, the winners of 0 and 1
        /// meet in 4, the winners of 2 and 3 meet in 5, and the winners of 4 and 5 meet in 6.
        /// </summary>
        private static void UpdatePlayoffSchedule()
        {
            if(Round == 2)
            {
                ClubStats a = Sched.AllMatches[0].WinnerClubStats;
                ClubStats b = Sched.AllMatches[1].WinnerClubStats;
                ClubStats c = Sched.AllMatches[2].WinnerClubStats;
                ClubStats d = Sched.AllMatches[3].WinnerClubStats;

                Sched.AllMatches[4].HomeTeamStats = a;
                Sched.AllMatches[4].VisitorTeamStats = b;
                Sched.AllMatches[5].HomeTeamStats = c;
                Sched.AllMatches[5].VisitorTeamStats = d;
            }
            else if(Round == 3)
            {
                Sched.AllMatches[6].HomeTeamStats = Sched.AllMatches[4].WinnerClubStats;
                Sched.AllMatches[6].VisitorTeamStats = Sched.AllMatches[5].WinnerClubStats;
            }
            else
            {
                Debug.ErrorHandler.Error("invalid updated?");
            }
        }

        /// <summary>
        /// The playoff stats list is reused: cleared here and filled by CreatePlayoffs. The save
        /// flag is set so the new bracket is written out.
        /// </summary>
        private static void CreatePlayoffSchedule()
        {
            Sched = new Schedule();

            if (m_PlayoffClubStats == null)
            {
                m_PlayoffClubStats = new List<ClubStats>();
            }

            m_PlayoffClubStats.Clear();

            Sched.CreatePlayoffs(Pools, m_PlayoffClubStats);

            SaveGame.NeedSaving = true;
        }

        /// <summary>
        /// Returns the first human-controlled club, or null if there is none.
        /// </summary>
        public static Club GetHumanClub()
        {
            foreach(Club club in ClubManager.Clubs)
            {
                if(club.IsHumanControlled)
                {
                    return club;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks in pool 0 and then pool 1, and returns null for a club in neither pool.
        /// </summary>
        public static ClubStats GetClubStats(Club club)
        {
            ClubStats cs = Pools[0].GetClubStats(club);
            if(cs == null)
            {
                cs = Pools[1].GetClubStats(club);
            }
            return cs;
        }

        public static string RoundDescription { get { return m_RoundDesc[Round]; } }
    }
}
