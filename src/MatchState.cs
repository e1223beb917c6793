/*
 * Holds match-wide static state: the clocks, the quarter, the clubs and pads in play, the
 * offensive team and fight mode. Each frame while the clock runs, Update advances the game clock
 * and shot clock and calls over-and-back and shot-clock violations. Leaving a match goes through
 * QuitToMenu, which abandons it, or ExitToMenu, which records a league result and opens the
 * post-game menu. Both schedule the gameplay screen's removal on the real-time scheduler and start
 * a menu on top.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class MatchState
    {
        public static bool IsNetworkGame = false;
        public static Team OffensiveTeam = null;
        public static bool BlockedControls = false;
        public static bool BlockedFightControls = true;
        public static bool IsExhibition
        {
            get
            {
                return CurrentMatch == null;
            }
        }
        public static List<VirtualPad> HomePads = new List<VirtualPad>();
        public static List<VirtualPad> VisitorPads = new List<VirtualPad>();

        public static Club HomeClub;
        public static Club VisitorClub;
        public static Match CurrentMatch;
        public static float TimeLeft;
        public static float ShotClock;

        /// <summary>
        /// The shot clock sits at 30 with no offensive team, and it does not run until
        /// OffensiveTeam is set again.
        /// </summary>
        public static void ResetShotClock()
        {
            ShotClock = 30f;
            OffensiveTeam = null;
        }

        public static int Quarter;
        static bool m_ClockStop = false;
        /// <summary>
        /// Every assignment of false calls GamePlay.PlayGeneralCommunication, even when the clock
        /// was already running.
        /// </summary>
        public static bool ClockStopped
        {
            get
            {
                return m_ClockStop;
            }
            set
            {
                m_ClockStop = value;
                if (!value)
                {
                    GamePlay.PlayGeneralCommunication();

                }
            }
        }

        /// <summary>
        /// Removes gameplay from the screen list before fading it, so MainGame no longer updates or
        /// draws it. The unused parameter fits the scheduler's callback shape.
        /// </summary>
        private static void FadeOutGamePlay(object unused)
        {
            MainGame.ActiveGameScreens.Remove(GamePlay.Get());
            GamePlay.Get().FadeOut();

        }
        public static void QuitToMenu()
        {
            // Clearing the scheduler first drops any pending match events before the removal is
            // scheduled.
            ClockStopped = true;
            Audio.StopAllExcept(Audio.Sounds.MenuMusic);
            EventScheduler.Clear();
            EventScheduler.ScheduleFunctionRealTime(FadeOutGamePlay, null, 410f);
            HUD.Get().FadeOut();
            MainGame.TimeScale = 1f;

            Menu newMenu;
            // Exhibition games, which have no CurrentMatch, return to the main menu; league games
            // return to the league menu.
            if (IsExhibition)
            {
                newMenu = new MainMenu();
            }
            else
            {
                newMenu = new LeagueMenu();
            }

            FightMode = false;
            GameRecorder.IsPlayingBack = false;
            MainGame.ActiveGameScreens.Add(newMenu);
            newMenu.Init();
        }

        public static void ExitToMenu()
        {
            Audio.StopAmbientSounds();
            EventScheduler.ScheduleFunctionRealTime(FadeOutGamePlay, null, 410f);
            HUD.Get().FadeOut();
            MainGame.TimeScale = 1f;

            Menu newMenu;
            // A league game reports the score, folds each player's game stats into season stats
            // for both clubs and counts the human game before the post-game menu opens.
            if (IsExhibition == false)
            {
                SaveGame.NeedSaving = true;
                CurrentMatch.Report(GamePlay.Get().HomeTeam.Score, GamePlay.Get().VisitorTeam.Score);

                foreach (ClubPlayer cp in HomeClub.Players)
                {
                    cp.SeasonStats.Add(cp.GameStats);
                }
                foreach (ClubPlayer cp in VisitorClub.Players)
                {
                    cp.SeasonStats.Add(cp.GameStats);
                }
                League.HumanGames++;
                League.OnHumanMatchOver();
            }
            newMenu = new PostGameMenu();
            MainGame.ActiveGameScreens.Add(newMenu);
            newMenu.Init();

        }
        public static bool FightMode = false;

        public static void StartFightMode(Actor f1, Actor f2)
        {
            ClockStopped = true;
            FightMode = true;
            Fighter1 = f1;
            Fighter2 = f2;
        }
        
        public static Actor Fighter1;
        public static Actor Fighter2;
        
        public static void Update()
        {
            const float SHOT_CLOCK_PENALTY = 5f;
            // While the clock is stopped neither clock moves and the HUD time is not refreshed.
            if (ClockStopped)
            {
                return;
            }
            // TimeLeft falls by MainGame's capped and scaled ElapsedTime. When it reaches zero the
            // quarter ends, and the shot clock is skipped for that frame.
            TimeLeft -= MainGame.ElapsedTime;
            if (TimeLeft <= 0)
            {
                TimeLeft = 0;
                GamePlay.Get().OnEndQuarter();
            }
            else
            {
                bool overNBack = false;//already called over-and-back, don't call shot clock too
                if (OffensiveTeam != null)
                {
                    // Z times Direction above 1 marks the ball as over half. After that, an owner
                    // with Z times Direction below 0 is called over-and-back, and play resets for
                    // the other team.
                    if (Ball.Position.Z * OffensiveTeam.Direction > 1f)
                    {
                        Ball.BallWasOverHalf = true;
                    }

                    if (Ball.BallWasOverHalf && Ball.HasOwner && Ball.Owner.Position.Z * OffensiveTeam.Direction < 0f)
                    {
                        HUD.Get().ShowOverAndBackViolation();
                        Scenario.ViolationReset(OffensiveTeam.Players[0].OtherTeam);
                        overNBack = true;
                    }

                }

                if (OffensiveTeam != null)
                {
                    // The shot clock runs 1.5 times faster while at or above SHOT_CLOCK_PENALTY
                    // and at normal speed below it. From 30, the first 25 take about 16.7 seconds
                    // and the last 5 take 5, about 21.7 seconds in all.
                    if (ShotClock < SHOT_CLOCK_PENALTY)
                    {
                        ShotClock -= MainGame.ElapsedTime;
                    }
                    else
                    {
                        ShotClock -= MainGame.ElapsedTime * (3f / 2f);
                    }
                }
                if (ShotClock <= 0f)
                {
                    ShotClock = 0f;
                    // The clock holds at zero. A shot-clock violation is not called in a frame
                    // that already called over-and-back.
                    if (OffensiveTeam != null && !overNBack)
                    {
                        //timeout
                        HUD.Get().ShowShotClockViolation();
                        Scenario.ViolationReset(OffensiveTeam.Players[0].OtherTeam);
                    }
                }

            }
            HUD.Get().UpdateTime();
        }
    }
}
