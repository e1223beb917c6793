/*
 * Keeps a static table of clubs, filled either from a CSV content file or by a binary round trip
 * through Filer. LoadDefaultClubs reads line by line: a TEAM row starts a club with a name and
 * four hex colors, and the numbered rows after it add players. A club's goalie is added to its
 * lines when the next TEAM row arrives or the file ends, and then every club's overall rating is
 * computed. Clubs get IDs from 0 in file order, and the same numbers index the array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System.Xml.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace PRIRATIX
{
    internal class ClubManager
    {
        public const int NUM_CLUBS = 10;

        #region Class Methods

        /// <summary>
        /// More than NUM_CLUBS TEAM rows in the CSV make the Clubs[clubID] store throw
        /// IndexOutOfRangeException.
        /// </summary>
        public static Club[] Clubs = new Club[NUM_CLUBS];

        /// <summary>
        /// Low byte is blue, then green, then red; "FF8000" gives r 255, g 128, b 0. A non-hex
        /// string throws FormatException.
        /// </summary>
        static Color ParseColor(string str)
        {
            int bgr = int.Parse(str, System.Globalization.NumberStyles.HexNumber);

            int b = ((bgr >> 0) & (255));
            int g = ((bgr >> 8) & (255));
            int r = ((bgr >> 16) & (255));

            return new Color(r, g, b);
        }

        public static void BinaryWrite()
        {
            Filer.BinaryWrite(Clubs);
        }

        public static void BinaryRead()
        {
            List<Club> l = Filer.BinaryReadList<Club>();
            // The array length then follows what was written, not NUM_CLUBS.
            Clubs = l.ToArray();
        }

        /// <summary>
        /// Gets the club by ID.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public static Club GetClubByID(int id)
        {
            // Linear search that returns the first match, or null when no club has the ID.
            foreach (Club c in Clubs)
            {
                if (c.ID == id)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>Loads the default clubs</summary>
        public static void LoadDefaultClubs()
        {
            Club currentClub = null;
            int clubID = -1;

            Stream stream = TitleContainer.OpenStream("Content/ExportedPlayers.csv");

            // Order matches CSV columns 6 to 10, read by the skill loop below.
            ClubPlayer.Skills[] skillTypes = new ClubPlayer.Skills[ClubPlayer.SKILL_COUNT] 
                { ClubPlayer.Skills.SPEED, ClubPlayer.Skills.SHOT_POWER, ClubPlayer.Skills.SHOT_ACCURACY, ClubPlayer.Skills.BODY_CHECKING, ClubPlayer.Skills.BALLHANDLING };

            using (StreamReader reader = new StreamReader(stream))
            {
                while (reader.Peek() >= 0)
                {
                    string str = reader.ReadLine();

                    // A plain comma split, so quoted fields containing commas are not supported.
                    string[] split = str.Split(',');

                    if (split[0].Trim() == "TEAM")
                    {
                        //we're building a new team
                        clubID++;

                        // The previous club is finished before currentClub is replaced.
                        if (currentClub != null)
                        {
                            //finish the previous team
                            currentClub.AddGoalieToLines();
                        }

                        currentClub = new Club(split[1]);
                        currentClub.ID = clubID;

                        Clubs[clubID] = currentClub;

                        currentClub.HomeColor1 = ParseColor(split[2]);
                        currentClub.HomeColor2 = ParseColor(split[3]);

                        currentClub.VisitorColor1 = ParseColor(split[4]);
                        currentClub.VisitorColor2 = ParseColor(split[5]);

                        currentClub.LoadLogo();

                        continue;
                    }

                    // Rows with an empty first column, or rows before the first TEAM row, are
                    // skipped.
                    if (split[0].Length > 0 && currentClub != null)
                    {
                        //add a player
                        ClubPlayer addPlayer = new ClubPlayer();
                        addPlayer.Number = int.Parse(split[0]);
                        // First and last space-separated words; a one-word name fills both.
                        string[] names = split[1].Split(' ');
                        addPlayer.FirstName = names[0];
                        addPlayer.LastName = names[names.Length - 1];
                        addPlayer.FullName = split[1];

                        //set position type
                        if (split[2] == "F")
                        {
                            addPlayer.Position = ClubPlayer.PositionType.Forward;
                        }
                        else if (split[2] == "D")
                        {
                            addPlayer.Position = ClubPlayer.PositionType.Defense;
                        }
                        else if (split[2] == "G")
                        {
                            addPlayer.Position = ClubPlayer.PositionType.Goalie;
                        }
                        else
                        {
                            // Any position code other than F, D or G becomes Transition.
                            addPlayer.Position = ClubPlayer.PositionType.Transition;
                        }

                        //loop through player skills
                        for (int s = 6; s <= 10; s++)
                        {
                            // A missing or empty skill column defaults to 66.
                            int skillValue = 66;
                            if (split.Length > s && split[s].Length > 0)
                            {
                                skillValue = int.Parse(split[s]);
                            }

                            addPlayer.SetSkill(skillTypes[s - 6], skillValue);
                        }

                        if (split.Length > 11)
                        {
                            // Column 11 is optional; only "B" sets the flag.
                            if (split[11] == "B")
                            {
                                addPlayer.IsDarkSkinned = true;
                            }
                        }

                        currentClub.AddPlayer(addPlayer);
                    }
                }

                //finished
                if (currentClub != null)
                {
                    // The last club has no following TEAM row, so it is finished here.
                    currentClub.AddGoalieToLines();
                }
            }

            // Expects every slot filled; a file with fewer than NUM_CLUBS teams leaves null slots,
            // and this loop then throws NullReferenceException.
            foreach (Club club in Clubs)
            {
                club.CalculateOverallRating();
            }
        }

        #endregion
    }
}
