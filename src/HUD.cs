/*
 * Drives the in-match overlay as one shared menu. Init looks up layout items by ID, sets the team
 * names and face-off button textures, and parks the fight and scorer groups away from their layout
 * positions so later calls can slide them back. Game code then pushes state in through calls such
 * as UpdateScore, UpdateTime, ShowHomeLine or SetFight. Timed hides run either through event
 * scheduler callbacks or through timestamps that Update checks. Update also advances every slide
 * and fade transition and opens the pause menu. Draw renders only the fighter group during a
 * fight, and the full overlay with both clocks otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIRATIX
{
    public class HUD : Menu
    {
        /// <summary>
        /// IDs of layout items fetched with GetItemByID. FACEOFF_BUTTONS_START and GOAL_LABEL_START
        /// name only the first item of a run; Init takes the items after it by their position in
        /// MenuObjects, not by ID.
        /// </summary>
        private const int HOME_SCORE = 1;
        private const int VISITOR_SCORE = 2;
        private const int HOME_LABEL = 3;
        private const int VISITOR_LABEL = 4;
        private const int TIME_LABEL = 5;
        private const int FACEOFF_BUTTONS_START = 6;
        private const int QUARTER_LABEL = 7;
        private const int SHOT_CLOCK_VIOLATION = 8;
        private const int FIGHT_FADEOUT = 9;
        private const int LINE_HOME = 10;
        private const int LINE_VISITOR = 11;
        private const int GOAL_LABEL_START = 12;
        private const int FIGHTER_BAR_1 = 13;
        private const int FIGHTER_BAR_2 = 14;
        private const int FIGHTER_LABEL_1 = 15;
        private const int FIGHTER_LABEL_2 = 16;

        /// <summary>
        /// Indexed by MatchState.Quarter - 1, so quarters 1 to 5 map here and quarter 5 shows plain
        /// OT.
        /// </summary>
        private static string[] m_QuarterLabels = { "1st", "2nd", "3rd", "4th", "OT" };

        private MenuTransitionSystem m_TransitionSytem = new MenuTransitionSystem();
        private static HUD m_Instance;

        /// <summary>
        /// Edited in place by UpdateTime: indices 0, 1, 3 and 4 hold digits and index 2 keeps the
        /// colon.
        /// </summary>
        StringBuilder m_TimeString = new StringBuilder("00:00");
        StringBuilder m_ShotClockString = new StringBuilder("00");

        public List<PictureMenuItem> FaceoffButtons = new List<PictureMenuItem>();

        /// <summary>
        /// Values are in MainGame.GameTimeStamp units; once the stamp passes one, Update fades that
        /// line label out. 0 means no hide is pending.
        /// </summary>
        public float m_HideHomeLineTime = 0.0f;
        public float m_HideVisitLineTime = 0.0f;

        /// <summary>
        /// fightBars holds both energy bars and both fighter name labels; scorerObjects holds the
        /// three adjacent items starting at GOAL_LABEL_START.
        /// </summary>
        private List<GUIObject> fightBars = new List<GUIObject>();
        private List<GUIObject> scorerObjects = new List<GUIObject>();

        private static string Blank = "";
        /// <summary>
        /// Creates a HUD on the first call if none exists; Init also stores its own instance here,
        /// so Get returns the HUD that was initialised last.
        /// </summary>
        public static HUD Get()
        {
            if (m_Instance == null)
            {
                m_Instance = new HUD();
            }

            return m_Instance;
        }

        public HUD()
            : base()
        {
            m_FadeOutSound = false;
        }

        /// <summary>
        /// Quarters above 5 are numbered overtimes, so quarter 6 shows OT2 and quarter 7 shows OT3.
        /// Quarter must be at least 1, because a lower value indexes outside the label array.
        /// </summary>
        public void UpdateQuarter()
        {
            string quarterText;
            if (MatchState.Quarter > 5)
            {
                quarterText = "OT" + (MatchState.Quarter - 4).ToString();
            }
            else
            {
                quarterText = m_QuarterLabels[MatchState.Quarter - 1];
            }
            (GetItemByID(QUARTER_LABEL) as Label).Caption = quarterText;
        }

        public void ShowShotClockViolation()
        {
            Label lbl = GetItemByID(SHOT_CLOCK_VIOLATION) as Label;
            lbl.Show();
            lbl.Caption = "SHOT CLOCK VIOLATION";
            EventScheduler.ScheduleFunctionRealTime(new CallBackFunction(this.HideShotClockViolation), null, 3000);
        }

        // Same function just different message
        public void ShowOverAndBackViolation()
        {
            Label lbl = GetItemByID(SHOT_CLOCK_VIOLATION) as Label;
            lbl.Show();
            lbl.Caption = "OVER AND BACK VIOLATION";
            EventScheduler.ScheduleFunctionRealTime(new CallBackFunction(this.HideShotClockViolation), null, 3000);
        }

        /// <summary>
        /// Runs after the 3000 delay of either violation notice, and once from Init. Besides hiding
        /// the notice, it resets the shot clock, rebuilds the clock strings so the reset shows at
        /// once, and hands offense to the team of the ball's owner if the ball has one.
        /// </summary>
        private void HideShotClockViolation(object unused)
        {
            GetItemByID(SHOT_CLOCK_VIOLATION).Hide();
            MatchState.ResetShotClock();
            Get().UpdateTime();
            if (Ball.HasOwner)
            {
                MatchState.OffensiveTeam = Ball.Owner.MyTeam;
            }
        }

        /// <summary>
        /// Expects the main camera's controller to be a FightCamera, since the cast gives null
        /// otherwise. The camera is updated first so that FlipLine matches the current view; when
        /// FlipLine is set, Fighter1 takes the right-hand bar and label and Fighter2 the left. The
        /// group then slides back from where Init parked it.
        /// </summary>
        public void SetFight()
        {
            (GamePlay.MainCamera.Controller as FightCamera).Update(); // To get the flip status correct

            Actor rightSide = FightCamera.FlipLine ? MatchState.Fighter1 : MatchState.Fighter2;
            Actor leftSide = FightCamera.FlipLine ? MatchState.Fighter2 : MatchState.Fighter1;

            (GetItemByID(FIGHTER_LABEL_1) as Label).Caption = leftSide.ClubPlayer.LastName;
            (GetItemByID(FIGHTER_LABEL_2) as Label).Caption = rightSide.ClubPlayer.LastName;

            (GetItemByID(FIGHTER_BAR_1) as EnergyBar).Actor = leftSide;
            (GetItemByID(FIGHTER_BAR_2) as EnergyBar).Actor = rightSide;

            foreach (GUIObject fightBar in fightBars)
            {
                m_TransitionSytem.SlideToOriginal(fightBar, 1.0f);
            }
        }

        /// <summary>
        /// Moves the fight group by 0.5 on Y over 1.0, undoing the slide in SetFight.
        /// </summary>
        public void StopFight()
        {
            foreach (GUIObject fightBar in fightBars)
            {
                m_TransitionSytem.SlideDelta(fightBar, new Microsoft.Xna.Framework.Vector2(0.0f, 0.5f), 1.0f);
            }
        }

        public override void Init()
        {
            MenuObjects.Clear();
            base.Init();
            // Set before HideShotClockViolation runs below, because its Get().UpdateTime() call
            // must reach this instance rather than create a new HUD.
            m_Instance = this;

            (GetItemByID(HOME_LABEL) as Label).Caption = MatchState.HomeClub.ShortName;
            (GetItemByID(VISITOR_LABEL) as Label).Caption = MatchState.VisitorClub.ShortName;

            FaceoffButtons.Clear();
            // The four face-off buttons are the item with ID FACEOFF_BUTTONS_START and the three
            // items after it in MenuObjects. They are textured A, B, Y and X in that order and
            // dimmed to dark gray.
            int buttonIndex = MenuObjects.IndexOf(GetItemByID(FACEOFF_BUTTONS_START));
            FaceoffButtons.Add(MenuObjects[buttonIndex++] as PictureMenuItem);
            FaceoffButtons.Add(MenuObjects[buttonIndex++] as PictureMenuItem);
            FaceoffButtons.Add(MenuObjects[buttonIndex++] as PictureMenuItem);
            FaceoffButtons.Add(MenuObjects[buttonIndex++] as PictureMenuItem);

            FaceoffButtons[0].ActualTexture = ContentCacher.GetTexture("GUI/xbox/buttonA");
            FaceoffButtons[1].ActualTexture = ContentCacher.GetTexture("GUI/xbox/buttonB");
            FaceoffButtons[2].ActualTexture = ContentCacher.GetTexture("GUI/xbox/buttonY");
            FaceoffButtons[3].ActualTexture = ContentCacher.GetTexture("GUI/xbox/buttonX");
            foreach (PictureMenuItem button in FaceoffButtons)
            {
                button.Color = Microsoft.Xna.Framework.Color.DarkGray;
            }

            // Hides the violation label, resets the shot clock and fills the clock strings, so the
            // first frame shows valid times.
            HideShotClockViolation(null);

            // Set the lines
            (GetItemByID(LINE_HOME) as Label).Color = Microsoft.Xna.Framework.Color.Transparent;
            (GetItemByID(LINE_VISITOR) as Label).Color = Microsoft.Xna.Framework.Color.Transparent;

            // Get the fighting bar layout resource list
            fightBars.Clear();
            fightBars.Add(GetItemByID(FIGHTER_BAR_1));
            fightBars.Add(GetItemByID(FIGHTER_BAR_2));
            fightBars.Add(GetItemByID(FIGHTER_LABEL_1));
            fightBars.Add(GetItemByID(FIGHTER_LABEL_2));
            foreach (GUIObject fightBar in fightBars)
            {
                // A duration of 0.001 shifts each item by 0.5 on Y almost at once, so the group
                // starts parked until SetFight slides it back.
                m_TransitionSytem.SlideDelta(fightBar, new Microsoft.Xna.Framework.Vector2(0.0f, 0.5f), 0.001f);
            }

            // Scorer labels
            buttonIndex = MenuObjects.IndexOf(GetItemByID(GOAL_LABEL_START));
            scorerObjects.Clear();
            // The item at GOAL_LABEL_START and the two after it form the scorer group, which is
            // parked the same way until ShowScorerLabels.
            for (int i = buttonIndex; i < buttonIndex + 3; ++i)
            {
                scorerObjects.Add(MenuObjects[i]);
            }
            foreach (GUIObject scorerObject in scorerObjects)
            {
                m_TransitionSytem.SlideDelta(scorerObject, new Microsoft.Xna.Framework.Vector2(0.0f, 0.5f), 0.001f);
            }
        }

        /// <summary>
        /// Slides the scorer group into view. Item 1 gets the goal scorer and item 2 the assist,
        /// each followed by that player's running total, for example "Goal: name  (3)"; a missing
        /// scorer or assist leaves its line blank. HideScorerLabels is scheduled with a 4000 delay.
        /// </summary>
        public void ShowScorerLabels()
        {
            foreach (GUIObject scorerObject in scorerObjects)
            {
                m_TransitionSytem.SlideToOriginal(scorerObject, 1.0f);
            }
            // set captions
            if (Ball.GoalScorer != null)
            {
                (scorerObjects[1] as Label).Caption = "Goal: " + Ball.GoalScorer.ClubPlayer.FullName + "  (" + Ball.GoalScorer.Stats.Goals + ")";
            }
            else
            {
                (scorerObjects[1] as Label).Caption = Blank;
            }

            if (Ball.AssistMan != null)
            {
                (scorerObjects[2] as Label).Caption = "Assist: " + Ball.AssistMan.ClubPlayer.FullName + "  (" + Ball.AssistMan.Stats.Assists + ")";
            }
            else
            {
                (scorerObjects[2] as Label).Caption = Blank;
            }

            EventScheduler.ScheduleFunctionRealTime(new CallBackFunction(HideScorerLabels), null, 4000);
        }

        private void HideScorerLabels(object unused)
        {
            foreach (GUIObject scorerObject in scorerObjects)
            {
                m_TransitionSytem.SlideDelta(scorerObject, new Microsoft.Xna.Framework.Vector2(0.0f, 0.5f), 1.0f);
            }
        }

        /// <summary>
        /// Also refreshes the period label through UpdateQuarter.
        /// </summary>
        public void UpdateScore()
        {
            (GetItemByID(HOME_SCORE) as Label).Caption = GamePlay.Get().HomeTeam.Score.ToString();
            (GetItemByID(VISITOR_SCORE) as Label).Caption = GamePlay.Get().VisitorTeam.Score.ToString();
            UpdateQuarter();
        }

        private float TimeLeft
        {
            get { return MatchState.TimeLeft; }
        }

        /// <summary>
        /// With TimeLeft 125.7, mins is 2 and secs is 125 - 120 = 5, giving " 2:05". Minutes above
        /// 99 wrap through % 100, and a single-digit minute gets a space instead of a leading zero.
        /// The shot clock is rounded up, so 4.2 shows " 5" and the display reaches 0 only when the
        /// clock does.
        /// </summary>
        public void UpdateTime()
        {
            int mins = (int)TimeLeft / 60;
            int secs = (int)TimeLeft - ((int)(TimeLeft / 60.0f)) * 60;
            mins %= 100;
            m_TimeString[0] = mins <= 9 ? ' ' : ((char)('0' + mins / 10));
            m_TimeString[1] = (char)('0' + mins % 10);
            m_TimeString[3] = (char)('0' + secs / 10);
            m_TimeString[4] = (char)('0' + secs % 10);

            secs = (int)Math.Ceiling(MatchState.ShotClock);
            m_ShotClockString[0] = secs <= 9 ? ' ' : ((char)('0' + secs / 10));
            m_ShotClockString[1] = (char)('0' + secs % 10);
        }

        /// <summary>
        /// Scheduler callbacks take a single object, so arguments arrive packed in an array.
        /// SlideOriginal expects an item ID and a duration, SlideDelta an item ID, an offset
        /// Vector2 and a duration, and FadeOutText an item ID and a fade time, in that order; any
        /// other layout fails the casts.
        /// </summary>
        private void SlideOriginal(object obj)
        {
            object[] param = (object[])obj;
            m_TransitionSytem.SlideToOriginal(GetItemByID((int)param[0]), (float)param[1]);
        }

        private void SlideDelta(object obj)
        {
            object[] param = (object[])obj;
            m_TransitionSytem.SlideDelta(GetItemByID((int)param[0]), (Microsoft.Xna.Framework.Vector2)param[1], (float)param[2]);
        }

        /// <summary>
        /// Uses the game-time scheduler, unlike the real-time calls used for the notices, and packs
        /// the ID and fade time in the order FadeOutText unpacks them.
        /// </summary>
        private void ScheduleTextFadeOut(int labelID, float fadeTime, float when)
        {
            EventScheduler.ScheduleFunction(new CallBackFunction(FadeOutText), new object[] { labelID, fadeTime }, when);
        }

        private void FadeOutText(object obj)
        {
            object[] param = (object[])obj;
            m_TransitionSytem.FadeOutFront(GetItemByID((int)param[0]), (float)param[1]);
        }

        public void ShowHomeLine()
        {
            Label lbl = GetItemByID(LINE_HOME) as Label;
            lbl.Caption = MatchState.HomeClub.Name.Substring(0, Math.Min(3, MatchState.HomeClub.Name.Length)).ToUpper() + ": Line " + (GamePlay.Get().HomeTeam.CurrentLine + 1);
            // Keeps the position and size and only moves the color to white over 0.25, which fades
            // the label in from the transparent color Init gave it.
            m_TransitionSytem.Slide(lbl, lbl.Position, new Microsoft.Xna.Framework.Vector2(lbl.Width, lbl.Height), Microsoft.Xna.Framework.Color.White, 0.25f);
            m_HideHomeLineTime = MainGame.GameTimeStamp + 3000;
        }

        public void ShowVisitorLine()
        {
            Label lbl = GetItemByID(LINE_VISITOR) as Label;
            // Same as ShowHomeLine, for the visitor side and its own hide time.
            lbl.Caption = MatchState.VisitorClub.Name.Substring(0, Math.Min(3, MatchState.VisitorClub.Name.Length)).ToUpper() + ": Line " + (GamePlay.Get().VisitorTeam.CurrentLine + 1);
            m_TransitionSytem.Slide(lbl, lbl.Position, new Microsoft.Xna.Framework.Vector2(lbl.Width, lbl.Height), Microsoft.Xna.Framework.Color.White, 0.25f);
            m_HideVisitLineTime = MainGame.GameTimeStamp + 3000;
        }

        public override void Draw()
        {
            // Nothing is drawn during replay playback; outside a fight, all items are drawn first
            // and then the game clock in white and the shot clock in red.
            if (GameRecorder.IsPlayingBack)
            {
                return;
            }

            if (MatchState.FightMode)
            {
                GameScreen.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend);
                foreach (GUIObject fightBar in fightBars)
                {
                    fightBar.Draw(this);
                }
                SpriteBatch.End();
            }
            else
            {
                GameScreen.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Immediate, Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend);
                DrawMenuItems();
                DrawCenteredString(m_TimeString, 0.19f, 0.905f, GameScreen.defaultFont, Microsoft.Xna.Framework.Color.White);
                DrawCenteredString(m_ShotClockString, 0.19f, 0.735f, GameScreen.defaultFont, Microsoft.Xna.Framework.Color.Red);

                SpriteBatch.End();
            }
        }

        public override void Update()
        {
            base.Update();
            GUIObject label;
            // Clearing the stored time after starting the fade means the fade starts only once per
            // ShowHomeLine or ShowVisitorLine call.
            if (MainGame.GameTimeStamp > m_HideVisitLineTime && m_HideVisitLineTime > 0.0f)
            {
                label = GetItemByID(LINE_VISITOR);
                m_TransitionSytem.Slide(label, label.Position, new Microsoft.Xna.Framework.Vector2(label.Width, label.Height), Microsoft.Xna.Framework.Color.Transparent, 1.0f);
                m_HideVisitLineTime = 0.0f;
            }
            if (MainGame.GameTimeStamp > m_HideHomeLineTime && m_HideHomeLineTime > 0.0f)
            {
                label = GetItemByID(LINE_HOME);
                m_TransitionSytem.Slide(label, label.Position, new Microsoft.Xna.Framework.Vector2(label.Width, label.Height), Microsoft.Xna.Framework.Color.Transparent, 1.0f);
                m_HideHomeLineTime = 0.0f;
            }
            // While TimeScale is 0 or the match clock is stopped, transitions advance through
            // UpdateFixedTime instead of Update.
            if (MainGame.TimeScale == 0.0f || MatchState.ClockStopped)
            {
                m_TransitionSytem.UpdateFixedTime();
            }
            else
            {
                m_TransitionSytem.Update();
            }

            // Pause is taken only while this HUD is the active screen and no replay is playing.
            // All pads gain control, the mouse is shown, and a new PauseMenu replaces the HUD as
            // the main screen.
            if (MainGame.MainGameScreen == this && !GameRecorder.IsPlayingBack)
            {
                if (PadManager.AllPads.JustPressed(Actions.PAUSE))
                {
                    ControllingPad = PadManager.AllPads;
                    MainGame.Get().IsMouseVisible = true;
                    MainGame.MainGameScreen = new PauseMenu();
                    MainGame.MainGameScreen.Init();
                }
            }
        }
        /// <summary>
        /// Opens the pause menu regardless of the current screen or playback state and hands
        /// control to all pads; unlike the pause button, it leaves mouse visibility unchanged.
        /// </summary>
        public void OnDisconnectedPad(VirtualPad pad)
        {
            Menu.ControllingPad = PadManager.AllPads;
            MainGame.MainGameScreen = new PauseMenu();
            MainGame.MainGameScreen.Init();
        }
    }
}
