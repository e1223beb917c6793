/*
 * Holds one club player's names, position, number, five skill ratings, energy and three sets of
 * stats. It saves and loads them through Filer in a fixed field order, which BinaryRead must match
 * exactly. Club, Energy, GameStats and LastNameUpper are not written; LastNameUpper is rebuilt by
 * the LastName setter when the name is read back.
 */
namespace PRIRATIX
{
    using System;

    public class ClubPlayer : IBinarySerializable
    {
        public Club Club;
        public PlayerStats CareerStats = new PlayerStats();
        /// <summary>
        /// Starts at -1. Team.Rest clamps it into the range 0 to 1.
        /// </summary>
        public float Energy = -1f;
        public string FirstName;
        public string FullName;
        public PlayerStats GameStats = new PlayerStats();
        public bool IsDarkSkinned;
        private string m_LastName;
        /// <summary>
        /// The setter refreshes LastNameUpper on each assignment; assigning null throws, because
        /// ToUpper is called on it.
        /// </summary>
        public string LastName
        {
            get
            {
                return this.m_LastName;
            }
            set
            {
                this.m_LastName = value;
                this.LastNameUpper = this.m_LastName.ToUpper();
            }
        }

        public string LastNameUpper;
        public int Number;
        public enum PositionType
        {
            Transition,
            Defense,
            Forward,
            Goalie
        }
        public PositionType Position;
        public PlayerStats SeasonStats = new PlayerStats();
        /// <summary>
        /// Indexed by the Skills enum, whose five members match SKILL_COUNT.
        /// </summary>
        public float[] Skill = new float[SKILL_COUNT];

        public const int SKILL_COUNT = 5;
        public enum Skills
        {
            SPEED,
            SHOT_POWER,
            SHOT_ACCURACY,
            BODY_CHECKING,
            BALLHANDLING
        }

        public float GetSkill(Skills index)
        {
            return this.Skill[(int)index];
        }

        /// <summary>
        /// The field order here defines the file layout; adding or reordering a field means
        /// changing BinaryRead the same way.
        /// </summary>
        public void BinaryWrite()
        {
            Filer.BinaryWrite(this.FullName);
            Filer.BinaryWrite(this.FirstName);
            Filer.BinaryWrite(this.LastName);
            Filer.BinaryWrite(this.Skill);
            Filer.BinaryWrite((int)this.Position);
            Filer.BinaryWrite(this.Number);
            this.CareerStats.BinaryWrite();
            this.SeasonStats.BinaryWrite();
            Filer.BinaryWrite(this.IsDarkSkinned);
        }

        public void BinaryRead()
        {
            this.FullName = Filer.BinaryReadString();
            this.FirstName = Filer.BinaryReadString();
            this.LastName = Filer.BinaryReadString();
            // Replaces the array with whatever length was stored, so GetSkill relies on at least
            // five values having been saved.
            this.Skill = Filer.BinaryReadFloatArray();
            this.Position = (PositionType)Filer.BinaryReadInt();
            this.Number = Filer.BinaryReadInt();
            this.CareerStats.BinaryRead();
            this.SeasonStats.BinaryRead();
            this.IsDarkSkinned = Filer.BinaryReadBool();
        }

        public void SetSkill(Skills skill, float value)
        {
            // Caps the value at 100 but sets no lower bound; SetAllSkills applies no cap at all.
            this.Skill[(int)skill] = Math.Min(value, 100f);
        }

        public void SetAllSkills(float value)
        {
            for (int i = 0; i < this.Skill.Length; i++)
            {
                this.Skill[i] = value;
            }
        }

        /// <summary>
        /// Plain mean of all stored skills, for example 60, 70, 80, 90 and 100 give 80. An empty
        /// array gives 0/0, which is NaN.
        /// </summary>
        public float GetAverageSkill()
        {
            float numerator = 0f;
            foreach(float skill in this.Skill)
            {
                numerator += skill;
            }

            return numerator / Skill.Length;
        }
    }
}
