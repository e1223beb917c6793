/*
 * Sets up a 1280x720 multisampled game window. On the first Update it loads all content and
 * subsystems behind a loading screen and starts on the start menu. Screens live in a stack whose
 * last entry is the top screen; each frame every screen is updated from a snapshot of the stack,
 * and all are drawn bottom to top. Frame timing is published in statics: ElapsedTime is capped,
 * scaled and zeroed while gameplay is paused, ElapsedRealTime is raw, and the match clock reads
 * ElapsedTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;

namespace PRIRATIX
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    /// 
    public class MainGame : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// RealTimeStamp is total game time in milliseconds. GameTimeStamp sums the capped, scaled
        /// ElapsedTime in milliseconds and stops while paused.
        /// </summary>
        public static int RealTimeStamp = 0;
        public static float GameTimeStamp = 0f;
        public static float ElapsedTime = 0f;
        public static float ElapsedRealTime = 0f;
        public static float TimeScale = 1f;
        public static float AspectRatio;

        /// <summary>
        /// Bottom-to-top screen stack. MAX_GAMESCREENS only sets the starting capacity and is not a
        /// limit.
        /// </summary>
        public static List<GameScreen> ActiveGameScreens = new List<GameScreen>(MAX_GAMESCREENS);
        public static List<GameScreen> m_TempGameScreens = new List<GameScreen>(MAX_GAMESCREENS);

        const int MAX_GAMESCREENS = 8;


        int m_LastFPSTime;
        int m_FrameCount;
        float FPS = 123.45f;
        /// <summary>
        /// True until the first Update runs Initialize2.
        /// </summary>
        bool m_NeedsLoading = true;

        public GraphicsDeviceManager graphicsDeviceManager;

        SpriteFont debugFont;

        SpriteBatch spriteBatch;
        static MainGame m_Singleton;
        /// <summary>
        /// Gets or sets the active game screen.
        /// You're only supposed to do this in ClearLoadMenu in menu.cs
        /// </summary>
        public static GameScreen MainGameScreen
        {
            // The top screen is the last entry in the list; reading it while the list is empty
            // throws.
            get
            {
                return ActiveGameScreens[ActiveGameScreens.Count - 1];
            }
            set
            {
                // Setting pushes rather than replaces, so the previous top screen stays in the
                // list.
                ActiveGameScreens.Add(value);
            }
        }

        public static bool ScreenShotNextFrame = false;

        public PostProcessor PostProcessor
        {
            get
            {
                return m_PostProcessor;
            }
        }

        public static MainGame Get()
        {
            return m_Singleton;
        }
        private PostProcessor m_PostProcessor;

        public MainGame()
        {
            graphicsDeviceManager = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            m_Singleton = this;

            graphicsDeviceManager.PreferredBackBufferHeight = 720;
            graphicsDeviceManager.PreferredBackBufferWidth = 1280;
            graphicsDeviceManager.PreferMultiSampling = true;
            Components.Add(new Microsoft.Xna.Framework.GamerServices.GamerServicesComponent(this));
            graphicsDeviceManager.PreferredBackBufferHeight = 720;
            graphicsDeviceManager.PreferredBackBufferWidth = 1280;
            graphicsDeviceManager.PreferMultiSampling = true;
            graphicsDeviceManager.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);
            IsFixedTimeStep = true;
        }

        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            GraphicsAdapter adapter = e.GraphicsDeviceInformation.Adapter;
            SurfaceFormat format = adapter.CurrentDisplayMode.Format;
            e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;

        }

        public void EndGame(object unused)
        {
            Exit();
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            Graphics.GFXDevice = graphicsDeviceManager.GraphicsDevice;

            base.Initialize();
        }

        /// <summary>
        /// Runs once, from the first Update, while LoadingScreen is showing. The order follows
        /// dependencies: ContentCacher needs the ContentManager before LoadFiles and before any
        /// font is fetched, PadManager.Init comes before AllPads is handed to menus, and the start
        /// menu is initialized only after content is loaded.
        /// </summary>
        protected void Initialize2()
        {
            LoadingScreen.Show(Graphics.GFXDevice);
            m_NeedsLoading = false;
            ContentCacher.ContentManager = Content;
            ContentCacher.LoadFiles();
            ShadowMapper.Init();
            Audio.Init();

            Graphics.GFXDevice = graphicsDeviceManager.GraphicsDevice;
            debugFont = ContentCacher.GetFont("Fonts/LucidaConsole");

            GameScreen.InitClass();
            Graphics.LoadPublicEffects();


            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            spriteBatch = new SpriteBatch(Graphics.GFXDevice);

            Viewport vp = graphicsDeviceManager.GraphicsDevice.Viewport;
            AspectRatio = (float)vp.Width / (float)graphicsDeviceManager.GraphicsDevice.Viewport.Height; //This is for 16:9s

            Graphics.GFXDeviceManager = graphicsDeviceManager;
            // AspectConvert compares the viewport to 16:9, so 1280x720 gives 1 and 1024x768 gives
            // 0.75. FontScale then scales by height against 720, giving 1 and 0.8 for those two
            // sizes.
            Graphics.AspectConvert = (9f * Graphics.GFXDevice.Viewport.Width) / (16f * Graphics.GFXDevice.Viewport.Height);
            Graphics.FontScale = ((float)Graphics.GFXDevice.Viewport.Height / 720f) * Graphics.AspectConvert;

            PadManager.Init();

            ActorManager.LoadContent();

            Animations.Init();
            Tweaker.Init();
            DebugToggles.Init();
            TrailRibbon.Init();
            Ball.Init();
            Camera.InitClass();
            ClubManager.LoadDefaultClubs();


            Menu firstMenu = new StartMenu();

            ActiveGameScreens.Add(firstMenu);
            foreach (GameScreen gs in ActiveGameScreens)
            {
                gs.Init();
            }
            Audio.StartMusic(Audio.Sounds.MenuMusic);
            GamePlay.Get();
            Scenario.Init();
            m_PostProcessor = new PostProcessor();
            m_PostProcessor.LoadContent();
            DebugLines.Init();

            IsMouseVisible = true;
            Menu.ControllingPad = PadManager.AllPads;
            GC.Collect();
            LoadingScreen.Finish();

            // In trial mode the difficulty is forced to Easy.
            if(ELDAREN.DRM.IsTrialMode)
            {
                Options.Difficulty = Options.DifficultyType.Easy;
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            m_PostProcessor.UnloadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTimeParam"></param>
        protected override void Update(GameTime gameTimeParam)
        {
            base.Update(gameTimeParam);
            // Loading runs inside the first Update and that frame ends there; Draw returns early
            // while LoadingScreen is active.
            if (m_NeedsLoading)
            {
                // MonoGame's Run updates once (at time zero) before it shows the window; loading
                // waits for the first update after that, so the loading screen is seen.
                if (gameTimeParam.TotalGameTime > TimeSpan.Zero)
                    Initialize2();
                return;
            }
            Audio.Update();
            if (Graphics.GFXDevice.IsDisposed)
            {
                return;
            }
            // While the window is inactive only audio is updated, so timestamps, input and screens
            // freeze.
            if (!IsActive)
            {
                return;
            }
            RealTimeStamp = (int)(gameTimeParam.TotalGameTime.TotalMilliseconds);
            // Time stands still only while gameplay is paused and its screen is in the stack.
            if (GamePlay.Paused && GamePlay.Get() != null && ActiveGameScreens.Contains(GamePlay.Get()))
            {
                ElapsedTime = 0f;
            }
            else
            {
                ElapsedTime = (float)gameTimeParam.ElapsedGameTime.TotalSeconds;

                // The cap keeps one long frame from moving everything far in a single step: a 0.2
                // s frame counts as about 0.071 s. TimeScale then applies, so 0.5 turns a 1/60 s
                // frame into 1/120 s.
                ElapsedTime = MathHelper.Min((1f / 14f), ElapsedTime);
                if (TimeScale != 1f)
                {
                    ElapsedTime *= TimeScale;
                }
                GameTimeStamp += (ElapsedTime * 1000f);
            }

            // Ignores pause, the cap and TimeScale.
            ElapsedRealTime = (float)gameTimeParam.ElapsedGameTime.TotalSeconds;
            DebugKeys.UpdateDebugInput();
            PadManager.Update();
            EventScheduler.Update();
            // Screens are updated from a copy because calls such as ClearLoadMenu add to
            // ActiveGameScreens, and changing a List inside its own foreach throws. Screens added
            // this frame first update on the next frame.
            m_TempGameScreens.Clear();

            foreach (GameScreen gs in ActiveGameScreens)
            {
                m_TempGameScreens.Add(gs);
            }
            foreach (GameScreen gs in m_TempGameScreens)
            {
                gs.Update();
            }
            UpdateFPS();
        }
        public static bool GameplayMode
        {
            get
            {
                return MainGameScreen is HUD || !(MainGameScreen is PauseMenu);
            }
        }
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime)
        {
            if (LoadingScreen.Active)
            {
                return;
            }

            graphicsDeviceManager.GraphicsDevice.Clear(Color.Yellow);

            // Drawn bottom to top, so the top screen draws over the rest.
            foreach (GameScreen gs in ActiveGameScreens)
            {
                gs.Draw();
            }
            // Frames are counted here in Draw and turned into FPS in Update.
            m_FrameCount++;
        }

        public void DrawDebugStrings()
        {
        }
        static List<string> m_DebugStrings = new List<string>();
        static Stopwatch m_FPSWatch = new Stopwatch();
        public static void AddDebugString(string str)
        {
        }
        void UpdateFPS()
        {
            // Every 30 drawn frames, FPS becomes the frame count times 1000 over the stopwatch
            // milliseconds since the last sample, so 30 frames in 500 ms gives 60. Start resumes
            // the stopwatch without resetting it, so the difference from m_LastFPSTime is the
            // interval.
            if (m_FrameCount >= 30)
            {
                m_FPSWatch.Stop();
                int fpsTimeStamp = (int)m_FPSWatch.ElapsedMilliseconds;

                int deltaTime = (fpsTimeStamp - m_LastFPSTime);
                FPS = (float)m_FrameCount * 1000f / deltaTime;
                m_LastFPSTime = fpsTimeStamp;
                m_FrameCount = 0;
                m_FPSWatch.Start();
            }
        }
    }
}
