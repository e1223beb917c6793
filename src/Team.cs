/*
 * Match-time side: score and stat counters, the six actors on the ice, the attack direction and
 * the current line. Direction picks the goal Z: positive uses the negative-Z goal, otherwise the
 * positive-Z goal. Rest restores energy to every club player. SwitchLines moves through four
 * lines, marks actors whose club player changes, then asks the HUD to show the home or visitor
 * line.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    public class Team
    {
        /// <summary>
        /// Copied from Options at construction, so a later change to the option does not affect
        /// teams that already exist.
        /// </summary>
        public Options.DifficultyType AI_Difficulty = Options.Difficulty;
        public const int NUM_PLAYERS_PER_TEAM = 6;
        public Club Club;
        public float Direction;
        public int Score;
        public int BodyChecks;
        public int Shots;
        public int Saves;
        public Vector3 GoalPosition;
        public string Name;
        public int CurrentLine;
        public List<VirtualPad> ControlPads = new List<VirtualPad>();
        /// <summary>
        /// Six fixed slots. SwitchLines reads every slot, so all six must be filled before it runs.
        /// </summary>
        private Actor[] m_Players = new Actor[NUM_PLAYERS_PER_TEAM];

        public Team(float dir, Club club)
        {
            this.Club = club;
            this.Direction = dir;
            SetGoalPosition();
        }

        public void SetGoalPosition()
        {
            if (this.Direction > 0)
            {
                GoalPosition.Z = Field.NEG_GOAL_Z;
            }
            else
            {
                GoalPosition.Z = Field.POS_GOAL_Z;
            }
        }

        public Actor[] Players
        {
            get
            {
                return m_Players;
            }
        }

        public Vector3 LineChangeSpot
        {
            get
            {
                // Sits on the MIN_X side at z = Direction * 2.4, for example z = 2.4 when
                // Direction is 1.
                return new Vector3(Field.MIN_X, 0, (Direction * 2.4F));
            }
        }

        public void Rest(float time)
        {
            // Restores 0.01 for every 60 units of time, so 600 restores 0.1. A negative time sets
            // a large value that the clamp below turns into full energy.
            float energyRegained = (0.01F * time / 60);
            if (time < 0)
            {
                energyRegained = 200;   // just a large number to end fatigue for the entire period
            }
            foreach (ClubPlayer player in this.Club.Players)
            {
                player.Energy = MathHelper.Clamp(player.Energy + energyRegained, 0, 1);
            }
        }

        public void SwitchLines(int delta)
        {
            CurrentLine += delta;
            if (CurrentLine < 0)
            {
                CurrentLine += 4;
            }
            CurrentLine %= 4;

            List<ClubPlayer> line = Club.GetLine(CurrentLine);
            int next = 0;
            foreach (Actor p in Players)
            {
                if (!p.IsGoalie)
                {
                    // The line must hold at least as many players as there are non-goalie actors.
                    ClubPlayer newPlayer = line[next++];
                    if (p.ClubPlayer != newPlayer)
                    {
                        // Only actors whose club player differs are flagged; an actor already on
                        // the new line is left alone.
                        p.NeedLineChange = true;
                        p.LineChangePlayer = newPlayer;
                    }
                }
            }

            // Compared by reference with the game's home team; any other team is treated as the
            // visitor.
            if (this == GamePlay.Get().HomeTeam)
            {
                HUD.Get().ShowHomeLine();
            }
            else
            {
                HUD.Get().ShowVisitorLine();
            }
        }

        public bool IsEasyAI
        {
            get
            {
                return (AI_Difficulty == Options.DifficultyType.Easy);
            }
        }

        public bool IsNormalAI
        {
            get
            {
                return (AI_Difficulty == Options.DifficultyType.Normal);
            }
        }

        public bool IsHardAI
        {
            get
            {
                return (AI_Difficulty == Options.DifficultyType.Hard);
            }
        }
    }
}
