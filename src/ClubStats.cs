/*
 * Holds one club's record in a competition (wins, losses, draws, goals for and against, rank) and
 * serializes it through Filer. ReportMatch is the update path: it adds goals and a result to this
 * record for non-playoff games, and raises the club's own career and season counters for playoff
 * games too. A record can also be a placeholder (WinnerOfMatch or PoolPlacer) read with only
 * BracketID and ID and no club. BinaryRead expects fields in the order BinaryWrite emits them.
 */
using System;

namespace PRIRATIX
{
    public class ClubStats : IBinarySerializable
    {
        public Club m_Club;
        /// <summary>
        /// -1 until a rank is assigned.
        /// </summary>
        private int m_Rank = -1;
        private int m_Wins, m_Losses, m_Draws,
            m_GoalsFor, m_GoalsAgainst;

        public int BracketID;
        public int ID;
        public enum ClubStatsType
        {
            Normal,
            WinnerOfMatch,
            LoserOfMatch,
            PoolPlacer
        }
        public ClubStatsType Type = ClubStatsType.Normal;

        public int Rank
        {
            get
            {
                return m_Rank;
            }
            set
            {
                // Each assignment appends the rank to Description, so setting 3 on an empty
                // Description gives " (3)" and a second assignment appends another suffix;
                // BinaryRead assigns Rank through this setter as well.
                m_Rank = value;
                Description += " (" + m_Rank + ")";
            }
        }
        public string Description = "";

        /// <summary>
        /// Two points per win and one per draw: 3 wins and 1 draw give 7.
        /// </summary>
        public int WinDrawPoints { get { return m_Wins * 2 + m_Draws; } }
        public float PointRatio
        {
            get
            {
                // With no goals conceded the ratio falls back to goals scored, so 5 for and 0
                // against reads 5 instead of dividing by zero.
                if (m_GoalsAgainst == 0)
                {
                    return (float)m_GoalsFor;
                }
                else
                {
                    return (float)m_GoalsFor / (float)m_GoalsAgainst;
                }
            }
        }
        public ClubStats(Club club)
        {
            Club = club;
        }

        public ClubStats()
        {
        }

        public ClubStats(int teamID)
        {
            ID = teamID;
            Type = ClubStatsType.Normal;
        }

        public void Reset()
        {
            // Rank, Description, Club and ID are kept; only the match tallies are zeroed.
            m_Wins = m_Losses = m_Draws = m_GoalsFor = m_GoalsAgainst = 0;
        }

        public void BinaryWrite()
        {
            // IDs from -4999 to -1 fail this check; 0 and above, or -5000 and below, pass.
            Debug.ErrorHandler.Assert(ID >= 0 || ID <= -5000);

            // Writes Type, club ID, rank, wins, losses, draws, goals for, goals against, then ID,
            // matching the full layout BinaryRead reads; m_Club must be set here.
            Filer.BinaryWrite((int)Type);
            Debug.ErrorHandler.Assert(Type == ClubStatsType.Normal);
            Filer.BinaryWrite(m_Club.ID);
            Filer.BinaryWrite(Rank);
            Filer.BinaryWrite(m_Wins);
            Filer.BinaryWrite(m_Losses);
            Filer.BinaryWrite(m_Draws);
            Filer.BinaryWrite(m_GoalsFor);
            Filer.BinaryWrite(m_GoalsAgainst);

            Filer.BinaryWrite(ID);
        }

        public void BinaryRead()
        {
            Type = (ClubStatsType)Filer.BinaryReadInt();
            // Placeholder records carry only BracketID and ID and return before the full layout;
            // Normal and LoserOfMatch fall through to it.
            if (Type == ClubStatsType.WinnerOfMatch)
            {
                BracketID = Filer.BinaryReadInt();
                ID = Filer.BinaryReadInt();
                m_Club = null;
                return;
            }
            else if (Type == ClubStatsType.PoolPlacer)
            {
                BracketID = Filer.BinaryReadInt();
                ID = Filer.BinaryReadInt();
                m_Club = null;
                return;
            }
            int clubID = Filer.BinaryReadInt();
            Debug.ErrorHandler.Assert(clubID >= 0);
            Club = ClubManager.GetClubByID(clubID);
            // Goes through the Rank setter, so the rank is appended to Description as well.
            Rank = Filer.BinaryReadInt();
            m_Wins = Filer.BinaryReadInt();
            m_Losses = Filer.BinaryReadInt();
            m_Draws = Filer.BinaryReadInt();
            m_GoalsFor = Filer.BinaryReadInt();
            m_GoalsAgainst = Filer.BinaryReadInt();
            ID = Filer.BinaryReadInt();
        }


        public int GamesPlayed
        {
            get
            {
                return m_Draws + m_Losses + m_Wins;
            }
        }

        public int GoalsFor
        {
            get
            {
                return m_GoalsFor;
            }
        }

        public int GoalsAgainst
        {
            get
            {
                return m_GoalsAgainst;
            }
        }

        public int Wins
        {
            get
            {
                return m_Wins;
            }
        }

        public int Losses
        {
            get
            {
                return m_Losses;
            }
        }

        public int Draws
        {
            get
            {
                return m_Draws;
            }
        }

        public string WinningPercentageString
        {
            get
            {
                // With no wins the string is fixed, which also covers zero games played; otherwise
                // 3 wins in 4 games gives "0.750".
                if (Wins == 0) return "0.000";
                return ((float)Wins / (float)GamesPlayed).ToString("0.000");
            }
        }

        public Club Club
        {
            get
            {
                return m_Club;
            }
            set
            {
                m_Club = value;
            }
        }

        public void ReportMatch(Match match, bool isPlayoff)
        {
            // Compares the club by reference with the home and visiting teams; a match without
            // this club throws before any counter changes.
            if (match.HomeTeam == m_Club)
            {
                // Playoff games leave this record's goals and win/loss/draw counts untouched but
                // still reach the club's career and season counters below.
                if (!isPlayoff)
                {
                    m_GoalsFor += match.HomeScore;
                    m_GoalsAgainst += match.VisitorScore;
                }
            }
            else if (match.VisitorTeam == m_Club)
            {
                if (!isPlayoff)
                {
                    m_GoalsFor += match.VisitorScore;
                    m_GoalsAgainst += match.HomeScore;
                }
            }
            else
            {
                throw new Exception("Match reported but team not in match!");
            }

            // increase career stats regardless if it's a playoff game or not
            m_Club.CareerStats[(int)Club.ResultStats.Games]++;
            m_Club.SeasonStats[(int)Club.ResultStats.Games]++;

            // player the game, now decide if they won, lost or drew!
            if (match.IsDraw())
            {
                // A draw reports an error, counts toward Draws outside playoffs, and returns
                // before any club win or loss counter; only the games counters were raised.
                Debug.ErrorHandler.Error("DRAWFOUND!");
                if (!isPlayoff)
                    m_Draws++;
                return;
            }
            else if (match.Winner == m_Club)
            {
                if (!isPlayoff)
                {
                    m_Wins++;
                }

                // increase career stats again - but this time only for a winner
                m_Club.CareerStats[(int)Club.ResultStats.Wins]++;
                m_Club.SeasonStats[(int)Club.ResultStats.Wins]++;
            }
            else if (match.Loser == m_Club)
            {
                if (!isPlayoff)
                {
                    m_Losses++;
                }

                // increase career stats again - but this time only for a loser
                m_Club.CareerStats[(int)Club.ResultStats.Losses]++;
                m_Club.SeasonStats[(int)Club.ResultStats.Losses]++;
            }
            else
            {
                // Reached when the match is not a draw and neither Winner nor Loser is this club;
                // the games counters above were already incremented by then.
                throw new Exception("Didn't win lose or draw match!!");
            }
        }

        /// <summary>
        /// Returns this record itself; being virtual, a derived type can return a different one.
        /// </summary>
        public virtual ClubStats Resolve()
        {
            return this;
        }
    }
}
