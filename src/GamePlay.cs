/*
 * Runs a match as a game screen. Init resets the clock and builds the camera, scene, teams and
 * actors, then starts a face-off. Update simulates only after Draw has run at least once. Match
 * flow chains through EventScheduler callbacks: OnGoal schedules a celebration camera and a
 * replay, EndReplay ends the game or queues a face-off, and OnEndQuarter ends the game or queues
 * StartNextQuarter. The face-off callbacks share FaceOffMode, which stops pending callbacks once
 * the face-off is over. The most recently constructed instance is reachable through Get.
 */
using PRIRATIX;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace PRIRATIX
{
    class GamePlay : GameScreen
    {
        public static Camera MainCamera;

        public static Scene CurrentScene;

        /// <summary>
        /// Set by the constructor and returned by Get, so it always refers to the last GamePlay
        /// created.
        /// </summary>
        static GamePlay m_Instance;        

        /// <summary>
        /// Index 0 is the home team and index 1 the visitor. Both are filled in Init.
        /// </summary>
        Team[] m_Team = new Team[2];

        public Team[] Teams
        {
            get
            {
                return m_Team;
            }
        }

        public Team HomeTeam
        {
            get
            {
                return m_Team[0];
            }
        }

        public Team VisitorTeam
        {
            get
            {
                return m_Team[1];
            }
        }

        /// <summary>
        /// Update returns early until Draw sets this, so the first frame is drawn before any
        /// simulation runs. Init clears it again.
        /// </summary>
        bool m_HasDrawnOnce = false;

        public bool FaceOffMode = false;

        public static Buttons[] FaceoffButtons = new Buttons[] { Buttons.A, Buttons.B, Buttons.Y, Buttons.X };

        /// <summary>
        /// -1 means no button has been picked yet. Otherwise it is an index into both
        /// FaceoffButtons and the HUD face-off buttons.
        /// </summary>
        int faceoffChosenButton = -1;

        public Buttons FaceoffChoseButton;

        /// <summary>
        /// Zero means no team has been chosen as winner. Otherwise it holds the Direction of the
        /// team that wins by default.
        /// </summary>
        public float FaceoffWinnerDirection = -1;

        public void StartFaceOff()
        {
            FaceOffMode = true;
            faceoffChosenButton = -1;
            // Buttons.Start marks "no button chosen", because it is not one of the four face-off
            // buttons.
            FaceoffChoseButton = Buttons.Start;

            FaceoffWinnerDirection = 0;

            // A team with no control pads hands its own Direction in as the winner. If neither
            // team has pads, the visitor check runs last and overrides: home 1 and visitor -1 give
            // -1.
            if (HomeTeam.ControlPads.Count <= 0)
            {
                FaceoffWinnerDirection = HomeTeam.Direction;
            }

            if (VisitorTeam.ControlPads.Count <= 0)
            {
                FaceoffWinnerDirection = VisitorTeam.Direction;
            }

            // Every HUD face-off button is shown dimmed. Only the picked one is later lit white.
            foreach (PictureMenuItem pmi in HUD.Get().FaceoffButtons)
            {
                pmi.Color = new Color(0.1f, 0.1f, 0.1f, 0.8f);
                pmi.Show();
            }

            {
                // The button is picked after a random delay of 1500 to 2500. When a default winner
                // exists, StopFaceOff is also queued 300 to 1000 after that; a pick at 2000 means
                // the stop lands between 2300 and 3000.
                float timeToPress = PRIRATIXMath.RandomFloat(1500, 2500);

                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(FaceoffButtonPick), timeToPress);
                if (FaceoffWinnerDirection != 0)
                {
                    EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StopFaceOff), timeToPress + PRIRATIXMath.RandomFloat(300, 1000));
                }
            }
        }

        void FaceoffButtonPick()
        {
            // Chooses an index into the four-entry FaceoffButtons array, lights that HUD button,
            // and starts the flash loop 150 later.
            faceoffChosenButton = PRIRATIXMath.RandomInt(0, 3);
            FaceoffChoseButton = FaceoffButtons[faceoffChosenButton];
            HUD.Get().FaceoffButtons[faceoffChosenButton].Color = Color.White;

            EventScheduler.ScheduleFunction(new SimpleCallBackFunction(FaceoffButtonFlash), 150);
        }

        /// <summary>
        /// Toggles the chosen button's visibility and requeues itself every 150. The FaceOffMode
        /// check is the only thing that ends this loop, after StopFaceOff clears the flag.
        /// </summary>
        void FaceoffButtonFlash()
        {
            if (!FaceOffMode)
            {
                return;
            }

            PictureMenuItem pmi = HUD.Get().FaceoffButtons[faceoffChosenButton];

            if (pmi.Visible)
            {
                pmi.Hide();
            }
            else
            {
                pmi.Show();
            }

            EventScheduler.ScheduleFunction(new SimpleCallBackFunction(FaceoffButtonFlash), 150);
        }

        public void StopFaceOff()
        {
            // This guard makes any later call after the first one return at once, including the
            // automatically scheduled call.
            if (!FaceOffMode)
            {
                return;
            }

            foreach (PictureMenuItem pmi in HUD.Get().FaceoffButtons)
            {
                pmi.Hide();
            }            

            FaceOffMode = false;

            foreach (Actor actor in ActorManager.AllActors)
            {
                actor.CNS.OnStopFaceOff();
            }

            // Releasing the clock here is what lets OnGoal count goals again.
            MatchState.ClockStopped = false;
        }

        public GamePlay()
        {
            m_Instance = this;
        }

        public static bool Paused = false;

        /// <summary>
        /// The HUD is initialized before the gameplay screen. Its score and time are refreshed only
        /// after Init has created the teams and set TimeLeft.
        /// </summary>
        public static void LoadGamePlay()
        {
            GamePlay gamePlay = new GamePlay();
            GamePlay.Paused = false;      

            HUD hud = new HUD();
            hud.Init();

            gamePlay.Init();
            hud.UpdateScore();
            hud.UpdateTime();

            MainGame.ActiveGameScreens.Add(gamePlay);
            MainGame.ActiveGameScreens.Add(hud);

            Audio.StopMusic();
        }

        /// <summary>
        /// Requeues itself every 3000 to 5000 while the clock runs, and plays the chatter only when
        /// someone holds the ball. If it runs while the clock is stopped, it does not reschedule,
        /// so the loop ends.
        /// </summary>
        public static void PlayGeneralCommunication()
        {
            if (!MatchState.ClockStopped)
            {
                if (Ball.HasOwner)
                {
                    Audio.Play(Audio.Sounds.GeneralCommunication);
                }

                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(PlayGeneralCommunication), PRIRATIXMath.RandomFloat(3000, 5000));
            }
        }

        public override void Init()
        {
            // Quarter length is given in minutes: a QuarterLength of 5 gives a TimeLeft of 300.
            MatchState.TimeLeft = Options.QuarterLength * 60;

            MatchState.Quarter = 1;

            // The clock stays stopped until StopFaceOff releases it.
            MatchState.ClockStopped = true;

            Paused = false;

            Paused = false;

            MainCamera = new Camera(new Vector3(5, 5, 5), Vector3.Zero);

            CurrentScene = new Scene();

            CurrentScene.LoadModel("stadium");

            // Home attacks along Direction 1 and the visitor along -1. StartNextQuarter flips both
            // signs, and OnGoal relies on those signs.
            m_Team[0] = new Team(1, MatchState.HomeClub);
            m_Team[1] = new Team(-1, MatchState.VisitorClub);

            HomeTeam.ControlPads = MatchState.HomePads;
            VisitorTeam.ControlPads = MatchState.VisitorPads;

            BillboardManager.SetShirtColors();

            ActorManager.Init();

            // Rest is called with -1 here and at each new quarter, and with 1 on every simulated
            // frame in Update.
            HomeTeam.Rest(-1);
            VisitorTeam.Rest(-1);

            foreach (ClubPlayer actorPlayer in HomeTeam.Club.Players)
            {
                actorPlayer.GameStats.Reset();
            }

            foreach (ClubPlayer actorPlayer in VisitorTeam.Club.Players)
            {
                actorPlayer.GameStats.Reset();
            }

            Scenario.FaceOff(null);

            CurrentAlpha = 1;
            CurrentSlideType = GUIObject.SlideTypes.None;

            // Cleared again so that a re-initialized screen waits for a fresh Draw before Update
            // runs.
            m_HasDrawnOnce = false;

            ForceFadeIn();

            GC.Collect();
        }

        public static GamePlay Get()
        {
            return m_Instance;
        }

        public void OnGoal()
        {
            // A goal is ignored while the clock is stopped. The method stops the clock itself
            // below, so a single stoppage produces at most one goal.
            if (MatchState.ClockStopped)
            {
                return;
            }

            Audio.Stop(Audio.Sounds.CrowdOffense);
            Audio.Stop(Audio.Sounds.CrowdDefense);
            Audio.Play(Audio.Sounds.CrowdGoal);
            Audio.Play(Audio.Sounds.CrowdAmbient2);

            // Which side gets the goal depends on the ball's Z relative to home's Direction. With
            // home Direction 1, Z 25 gives 25 > 0 and the home team scores, while Z -25 credits
            // the visitor. Fan cheering and the home crowd sound happen only for home goals.
            if (Ball.Position.Z * HomeTeam.Direction > 0)
            {
                Fan.CheerTime = 25;
                HomeTeam.Score++;
                Audio.Play(Audio.Sounds.HomeCrowdGoal);
            }
            else
            {
                VisitorTeam.Score++;
            }

            MatchState.ClockStopped = true;

            if (Ball.GoalScorer != null)
            {
                Ball.GoalScorer.Stats.Goals++;
            }

            if (Ball.AssistMan != null)
            {
                Ball.AssistMan.Stats.Assists++;
            }

            HUD.Get().ShowScorerLabels();
            HUD.Get().UpdateScore();

            // Every actor switches to the goal-celebration brain state, including human-controlled
            // ones.
            foreach (Actor a in ActorManager.AllActors)
            {
                a.Brain.SetState(typeof(BrainState.CelebrateGoal));
            }

            // The celebration camera takes over after 1000 and the replay starts at 6000.
            // ShowReplay pauses play until EndReplay.
            EventScheduler.ScheduleFunction(new SimpleCallBackFunction(CelebCamFunc), 1000);
            EventScheduler.ScheduleFunction(new SimpleCallBackFunction(ShowReplay), 6000);
           
        }

        void CelebCamFunc()
        {
            MainCamera.Controller = new CelebCam();
        }

        void ShowReplay()
        {
            GameRecorder.StartReplay();
            Paused = true;
            MainCamera.Controller = new ReplayCamera();
        }

        public void EndReplay()
        {
            Paused = false;
            GameRecorder.EndPlayback();

            // Quarter goes above 4 only after OnEndQuarter finds a tie at the end of the fourth
            // quarter. A goal in that extra period therefore ends the game once its replay
            // finishes.
            if (MatchState.Quarter > 4)
            {
                EndGame();
            }
            else
            {
                EventScheduler.ScheduleFunction(new CallBackFunction(Scenario.FaceOff), null, 1);
            }
        }

        /// <summary>
        /// Computer-controlled actors are parked in the Dummy state. From the fourth quarter on, an
        /// unequal score ends the game. A tie, or any earlier quarter, queues StartNextQuarter
        /// after 4500.
        /// </summary>
        public void OnEndQuarter()
        {
            MatchState.ClockStopped = true;

            Audio.Play(Audio.Sounds.Horn);

            foreach (Actor actor in ActorManager.AllActors)
            {
                if (!actor.IsHuman)
                {
                    actor.Brain.SetState(typeof(BrainState.Dummy));
                }
            }

            if (MatchState.Quarter >= 4 && HomeTeam.Score != VisitorTeam.Score)
            {
                EndGame();
            }
            else
            {
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(StartNextQuarter), 4500);
            }
        }

        private void EndGame()
        {
            // A tie leaves HomeTeam as the winner, because only a strictly higher visitor score
            // switches it.
            Team winner = HomeTeam;

            if (VisitorTeam.Score > HomeTeam.Score)
            {
                winner = VisitorTeam;
            }

            bool playoffGame = MatchState.CurrentMatch != null && MatchState.CurrentMatch.IsChampionship;


            if (winner == HomeTeam)
            {
                Fan.CheerTime = 50000;
            }

            // Branches are checked in order. Outside a championship, goalies of both teams go to
            // Dummy before anything else. Winners celebrate. Non-human losers celebrate-lose in a
            // championship and go to Dummy otherwise. Human-controlled losers keep their current
            // state.
            foreach (Actor actor in ActorManager.AllActors)
            {
                if (!playoffGame && actor.IsGoalie)
                {
                    actor.Brain.SetState(typeof(BrainState.Dummy));
                }
                else if (actor.MyTeam == winner)
                {
                    actor.Brain.SetState(typeof(BrainState.CelebrateWin));
                }
                else if (!actor.IsHuman)
                {
                    if (playoffGame)
                    {
                        actor.Brain.SetState(typeof(BrainState.CelebrateLose));
                    }
                    else
                    {
                        actor.Brain.SetState(typeof(BrainState.Dummy));
                    }
                }
            }

            // A championship holds the fixed camera and music for 19000 before leaving for the
            // menu. Other games leave after 4000.
            if (playoffGame)
            {                
                Fan.CheerTime = 50000;
                

                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(EndGame2), 19 * 1000);

                Audio.Stop(Audio.Sounds.CrowdDefense);
                Audio.Stop(Audio.Sounds.CrowdOffense);
                
                Audio.StartMusic(Audio.Sounds.MenuMusic);

                MainCamera.Controller = new StaticCamera(new Vector3(2.73264f, 2.814071f, 3.580241f), new Vector3(7.784446f, 5.853324f, 10.23391f), 45);
            }
            else
            {
                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(EndGame2), 4000);
            }
        }

        void EndGame2()
        {
            MatchState.ExitToMenu();
        }
        
        /// <summary>
        /// Replaces the main screen with a PostGameMenu constructed with true. StartNextQuarter
        /// schedules this when entering the third quarter.
        /// </summary>
        private void EndHalf()
        {
            MainGame.MainGameScreen = new PostGameMenu(true);
            MainGame.MainGameScreen.Init();
        }

        public void Rest(float time)
        {
            HomeTeam.Rest(time);
            VisitorTeam.Rest(time);
        }

        private void StartNextQuarter()
        {
            // Both teams rest first, then Quarter increments and both directions flip, so teams
            // change ends. Home Direction 1 becomes -1, which reverses the ball-Z sign that OnGoal
            // credits to home.
            Rest(-1);

            MatchState.Quarter++;
            HUD.Get().UpdateQuarter();


            HomeTeam.Direction *= -1.0f;
            VisitorTeam.Direction *= -1.0f;

            HomeTeam.SetGoalPosition();
            VisitorTeam.SetGoalPosition();

            MatchState.TimeLeft = Options.QuarterLength * 60;
            HUD.Get().UpdateTime();

            // Entering the third quarter is halftime. AI actors are idled, the menu opens at 300,
            // and the face-off is queued at 301 so it runs right after. Other quarters face off
            // after 100.
            if (MatchState.Quarter == 3)
            {
                foreach (Actor actor in ActorManager.AllActors)
                {
                    if (!actor.IsHuman)
                    {
                        actor.Brain.SetState(typeof(BrainState.Dummy));
                    }

                }

                EventScheduler.ScheduleFunction(new SimpleCallBackFunction(EndHalf), 300);
                EventScheduler.ScheduleFunction(new CallBackFunction(Scenario.FaceOff), null, 301);
            }
            else
            {
                EventScheduler.ScheduleFunction(new CallBackFunction(Scenario.FaceOff), null, 100);
            }
        }

        public override void Update()
        {
            if (!m_HasDrawnOnce)
            {
                return;
            }

            LoadingBox.UnLoad();

            // Positive ElapsedTime runs a full simulation step, and the recorder captures the
            // frame after actors, ball and match state have moved. With zero elapsed time and a
            // replay running, playback instead advances by 0.5 per frame. The camera updates in
            // every case.
            if (MainGame.ElapsedTime > 0)
            {
                Scene.ShowDoors();
                ActorManager.Update();
                Ball.Update();
                MatchState.Update();
                GameRecorder.RecordFrame();
                Rest(1);


                CurrentScene.Update();
            }
            else if (GameRecorder.IsPlayingBack)
            {
                GameRecorder.NextFrame(0.5f);
                CurrentScene.Update();
            }

            MainCamera.Update();
        }

        /// <summary>
        /// Light matrices and render targets are prepared before the back buffer is cleared. Opaque
        /// passes come first. Transparent passes then run with culling off and non-premultiplied
        /// blending. Opaque blending and counter-clockwise culling are restored at the end.
        /// </summary>
        public override void Draw()
        {
            m_HasDrawnOnce = true;

            ShadowMapper.CreateLightViewProjectionMatrix();

            Graphics.GFXDevice.DepthStencilState = DepthStencilState.Default;

            CurrentScene.DrawRenderTargets();

            ActorManager.PreDraw();

            Graphics.GFXDevice.Clear(Color.Black);

            EffectPool.UpdateCommonVariables();

            //draw items
            if (DebugToggles.Get().DrawScene)
            {
                CurrentScene.Draw();
            }

            DebugLines.Draw();

            //draw players

            if (DebugToggles.Get().DrawPlayers)
            {
                ActorManager.Draw();
            }
            Ball.Draw();

            Graphics.GFXDevice.RasterizerState = RasterizerState.CullNone;
            Graphics.GFXDevice.BlendState = BlendState.NonPremultiplied;

            if (DebugToggles.Get().DrawPlayers)
            {
                ActorManager.DrawTransparent();
            }
            CurrentScene.DrawTransparent();
            BillboardManager.DrawBenchPlayers();
            Ball.Trail.Draw();
            ActorManager.DrawPlayerExtras();


            Graphics.GFXDevice.BlendState = BlendState.Opaque;
            Graphics.GFXDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }
    }
}
