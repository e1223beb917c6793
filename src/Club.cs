/*
 * Holds a club's roster, colours, logo and stats, and arranges its skaters into four lines that
 * each end in a shared goalie slot. AddPlayer adds every player to Players and sorts goalies into
 * Goalies and skaters into the first line with room; AddGoalieToLines then appends the first
 * goalie to each line. SwitchLinePlayer rotates roster players in and out of line slots.
 * BinaryWrite and BinaryRead save and restore the club through Filer, storing lines as indices
 * into Players so that line entries are the same objects as roster entries after loading.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public class Club : IBinarySerializable
    {
        /// <summary>
        /// Field order here must match BinaryRead exactly, and lines come after Players because
        /// they are stored as indices into it.
        /// </summary>
        public void BinaryWrite()
        {
            Filer.BinaryWrite(ID);
            Filer.BinaryWrite(Name);
            Filer.BinaryWrite(Players);
            Filer.BinaryWrite(IsHumanControlled);
            Filer.BinaryWrite(HomeColor1);
            Filer.BinaryWrite(HomeColor2);
            Filer.BinaryWrite(VisitorColor1);
            Filer.BinaryWrite(VisitorColor2);

            WriteLine(Goalies);
            for (int i = 0; i < NUM_LINES; i++ )
            {
                WriteLine(m_Lines[i]);
            }
        }

        /// <summary>
        /// Stores each player as its index in Players, e.g. a line of the 3rd and 7th roster
        /// entries writes [2, 6]; every line member must be in Players, or IndexOf gives -1.
        /// </summary>
        void WriteLine(List<ClubPlayer> line)
        {
            int[] array = new int[line.Count];
            int index = 0;
            foreach(ClubPlayer pl in line)
            {
                array[index++] = Players.IndexOf(pl);
            }

            Filer.BinaryWrite(array);
        }

        /// <summary>
        /// Inverse of WriteLine: maps each stored index back to an already loaded Players entry, so
        /// Players must be read first.
        /// </summary>
        List<ClubPlayer> ReadLine()
        {
            List<ClubPlayer> line = new List<ClubPlayer>();
            int[] array = Filer.BinaryReadIntArray();
            foreach (int val in array)
            {
                line.Add(Players[val]);
            }

            return line;
        }

        public void BinaryRead()
        {
            ID = Filer.BinaryReadInt();
            Name = Filer.BinaryReadString();
            // The rating is not stored; it is recomputed from the loaded players straight away.
            Players = Filer.BinaryReadList<ClubPlayer>();
            CalculateOverallRating();
            IsHumanControlled = Filer.BinaryReadBool();
            HomeColor1 = Filer.BinaryReadColor();
            HomeColor2 = Filer.BinaryReadColor();
            VisitorColor1 = Filer.BinaryReadColor();
            VisitorColor2 = Filer.BinaryReadColor();

            Goalies = ReadLine();
            for (int i = 0; i < NUM_LINES; i++)
            {
                m_Lines[i] = ReadLine();
            }

            // The logo texture is rebuilt from the loaded name rather than saved.
            LoadLogo();
        }

        public List<ClubPlayer> Players = new List<ClubPlayer>();

        public enum ResultStats
        {
            Games,
            Wins,
            Losses,
            GoalsFor,
            GoalsAgainst
        }

        private const int NUM_STATS = 5;

        /// <summary>
        /// Indexed by ResultStats; NUM_STATS matches its five members.
        /// </summary>
        public int[] SeasonStats = new int[NUM_STATS];
        public int[] CareerStats = new int[NUM_STATS];

        public int ID;

        public string Name;

        public int Ranking = 12;

        public bool IsHumanControlled = false;

        public Color HomeColor1, HomeColor2;
        public Color VisitorColor1, VisitorColor2;
        public Texture2D LogoTexture;

        public const int NUM_LINES = 4;

        /// <summary>
        /// Index of the goalie within each line: slots 0 to 4 hold skaters and slot 5 the goalie.
        /// </summary>
        public const int GOALIE_SLOT = 5;

        public List<ClubPlayer> Goalies = new List<ClubPlayer>();

        /// <summary>
        /// Cities that have their own logo asset; LoadLogo matches the first word of Name against
        /// these.
        /// </summary>
        static string[] cities = new string[] { "boston", "buffalo", "calgary", "colorado", "edmonton",
                                                 "minnesota", "philadelphia", "rochester", "toronto", "washington" };

        public int TourPoints = 0;

        /// <summary>
        /// Each list is created in both constructors, so entries are never null.
        /// </summary>
        List<ClubPlayer>[] m_Lines = new List<ClubPlayer>[NUM_LINES];

        public Club()
        {
            for (int i = 0; i < NUM_LINES; i++)
            {
                m_Lines[i] = new List<ClubPlayer>();
            }
        }

        public Club(string name)
        {
            Name = name;

            for (int i = 0; i < NUM_LINES; i++)
            {
                m_Lines[i] = new List<ClubPlayer>();
            }
        }

        /// <summary>
        /// Call after the skaters are added so each line holds five and the goalie lands at
        /// GOALIE_SLOT; needs at least one goalie, and every line gets the same goalie object.
        /// </summary>
        public void AddGoalieToLines()
        {
            foreach (List<ClubPlayer> line in m_Lines)
            {
                line.Add(Goalies[0]);
            }
        }

        public void LoadLogo()
        {
            // E.g. "Toronto Stars" gives "toronto", which is in cities and loads logos/toronto; an
            // unlisted first word falls back to the generic logo. Name must not be null.
            string logoname = Name.Split(' ')[0].ToLower();

            bool loaded = false;
            foreach (string city in cities)
            {
                if (city == logoname)
                {
                    LogoTexture = ContentCacher.GetTexture("logos/" + logoname);
                    loaded = true;
                    break;
                }
            }

            if (!loaded)
            {
                LogoTexture = ContentCacher.GetTexture("logos/genericLogo");
            }
        }

        public void AddPlayer(ClubPlayer pl)
        {
            Players.Add(pl);

            // Skaters fill the first line holding fewer than five; once all four lines are full
            // (20 skaters), further skaters stay only in Players.
            if (pl.Position == ClubPlayer.PositionType.Goalie)
            {
                Goalies.Add(pl);
            }
            else
            {
                foreach (List<ClubPlayer> line in m_Lines)
                {
                    if (line.Count < GOALIE_SLOT)
                    {
                        line.Add(pl);
                        break;
                    }
                }
            }
        }

        public string ShortName
        {
            get
            {
                // First three characters at most, upper-cased: "Boston" gives "BOS", "Ab" gives
                // "AB".
                return Name.Substring(0, Math.Min(Name.Length, 3)).ToUpper();
             }
        }

        /// <summary>
        /// Stays -1 until CalculateOverallRating runs or the property is set.
        /// </summary>
        int m_OverallRating = -1;

        public List<ClubPlayer> GetLine(int linenum)
        {
            return m_Lines[linenum];
        }

        public void SwitchLinePlayer(int lineNum, int slot, int delta)
        {
            ClubPlayer cur = m_Lines[lineNum][slot];

            // Goalie slot: cycles through Goalies with wrap-around, e.g. with two goalies, index 1
            // plus delta 1 wraps to 0, then puts that goalie in every line so all lines keep the
            // same one.
            if (slot == GOALIE_SLOT)
            {
                int index = Goalies.IndexOf(cur);
                index += delta;

                if (index < 0)
                {
                    index = Goalies.Count - 1;
                }

                if (index >= Goalies.Count)
                {
                    index = 0;
                }

                for (int i = 0; i < NUM_LINES; i++)
                {
                    m_Lines[i][GOALIE_SLOT] = Goalies[index];
                }

                return;
            }

            int curIndex = Players.IndexOf(cur);

            // Steps by delta through Players, wrapping at both ends and skipping goalies and
            // anyone already on this line; at least one such player must exist or the search never
            // ends.
            do
            {
                curIndex += delta;

                if (curIndex < 0)
                {
                    curIndex = Players.Count - 1;
                }

                if (curIndex >= Players.Count)
                {
                    curIndex = 0;
                }
            } while (m_Lines[lineNum].Contains(Players[curIndex]) ||
                     Players[curIndex].Position == ClubPlayer.PositionType.Goalie);

            ClubPlayer plTo = Players[curIndex];

            // If the chosen player is on another line, the current player takes their slot there,
            // making a swap; if the chosen player is on no line, the current player simply leaves
            // the lines.
            for (int i = 0; i < NUM_LINES; i++)
            {
                if (m_Lines[i].Contains(plTo))
                {
                    m_Lines[i][m_Lines[i].IndexOf(plTo)] = cur;
                    break;
                }
            }

            m_Lines[lineNum][slot] = plTo;
        }

        public int OverallRating
        {
            get
            {
                return m_OverallRating;
            }
            set
            {
                m_OverallRating = value;
            }
        }

        public void CalculateOverallRating()
        {
            float runningavg = 0;
            foreach (ClubPlayer player in Players)
            {
                for (int i = 0; i < ClubPlayer.SKILL_COUNT; i++)
                {
                    runningavg += player.Skill[i];
                }
            }

            // Mean of every skill of every player, truncated: e.g. a total of 703 over 10 values
            // gives 70. Needs at least one player.
            m_OverallRating = (int)(runningavg / (Players.Count * ClubPlayer.SKILL_COUNT));
        }
    }
}
