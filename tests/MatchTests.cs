/*
 * Walks pad One through the exhibition menus and plays matches frame by frame against the single
 * game that the Game collection shares. Menu helpers press buttons until a given screen is on top
 * and active. InMatch instead writes the clubs and pads straight into MatchState, loads gameplay,
 * and quits afterwards. Inside a match, tests set actor positions, ball ownership, clock values or
 * brain states by hand so that the rule under test decides the outcome. They then assert on brain
 * states, HUD captions, team counters and the top screen. Every test finishes by waiting for an
 * active main menu, so the next test starts from a known screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PRIRATIX;
using PRIRATIX.BrainState;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The exhibition: clubs, sides and options through the menus with pad One, then the match as
    /// OptionsMenu's Start button loads it (pad One on the home side against the CPU), run frame
    /// by frame. Each test leaves the main menu on top.
    /// </summary>
    [Collection("Game")]
    public class MatchTests
    {
        /// <summary>
        /// Shared fixture: it reports the top screen, and its Press, Hold, stick, Frame(s) and
        /// Until calls feed pad One's input and step the game's time.
        /// </summary>
        readonly GameFixture game;

        /// <summary>
        /// xUnit passes in the collection's one fixture instance, so all tests drive the same
        /// running game one after another.
        /// </summary>
        public MatchTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Fetched through GamePlay.Get on every access, so each use sees the gameplay current at
        /// that moment, including after a new match loads.
        /// </summary>
        static GamePlay Play
        {
            get { return GamePlay.Get(); }
        }

        static Team Home
        {
            get { return Play.HomeTeam; }
        }

        /// <summary>
        /// The skater pad One steers, found as the first actor whose brain is in PadControlled
        /// state. A switch with A changes it, so tests read it again after a switch. First throws
        /// if no actor is pad controlled.
        /// </summary>
        static Actor Human
        {
            get { return ActorManager.AllActors.First(a => a.Brain.State is PadControlled); }
        }

        static string Caption(Menu menu, int id, int next = 0)
        {
            // Finds the item with this id in the menu's object list and reads the Label that many
            // places after it. With next 0 it reads the item itself; Caption(hud, 12, 2) reads the
            // second object after item 12. The cast throws if that object is not a Label.
            return ((Label)menu.MenuObjects[menu.MenuObjects.IndexOf(menu.GetItemByID(id)) + next]).Caption;
        }

        MainMenu AtMainMenu()
        {
            // A title screen or dialog on top is dismissed with A first. Then frames run, up to a
            // wait of 900, until the main menu is on top and active.
            if (game.Top is StartMenu || game.Top is DialogBox)
                game.Press(Buttons.A);
            game.Until(() => game.Top is MainMenu && game.Top.IsActive(), 900);
            return (MainMenu)game.Top;
        }

        T Active<T>() where T : GameScreen
        {
            // Waits for both the type and IsActive, using Until's default limit, before the screen
            // is handed back for further presses.
            game.Until(() => game.Top is T && game.Top.IsActive());
            return (T)game.Top;
        }

        PickTeamsMenu ToPickTeams()
        {
            MainMenu menu = AtMainMenu();
            // Matches on the callback name rather than on a position, so the exhibition item is
            // found wherever it sits in the menu list.
            while (menu.SelectedObject.CallBackFunctionName != "OnExhibition")
                game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            return Active<PickTeamsMenu>();
        }

        OptionsMenu ToOptions()
        {
            ToPickTeams();
            // Two presses of A confirm the home club and then the visitor club, as the
            // club-picking test shows step by step.
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            Active<PickSidesMenu>();
            // DPadLeft moves pad One's icon to the home side. DPadRight would put it on the
            // visitors' side instead, as the side-picking test shows.
            game.Press(Buttons.DPadLeft);
            game.Press(Buttons.A);
            return Active<OptionsMenu>();
        }

        /// <summary>
        /// Presses A on the options' Start button.
        /// </summary>
        void StartFrom(OptionsMenu options)
        {
            // Steps down the options list until the selected item's callback is OnStartGame,
            // whatever row that item is on.
            while (options.SelectedObject.CallBackFunctionName != "OnStartGame")
                game.Press(Buttons.DPadDown);
            game.Press(Buttons.A);
            // A HUD on top is taken as the sign that the match has loaded.
            game.Until(() => game.Top is HUD);
        }

        /// <summary>
        /// Runs the body in a new match with pad One at home against the CPU, set up from the main
        /// menu as the options' Start does, and quits to the main menu after it.
        /// </summary>
        void InMatch(Action body)
        {
            // Clubs 0 and 5 are set directly, with pad 0 alone on the home pads and the visitor
            // pads emptied. Every visitor is therefore CPU-driven, as the options' Start would
            // leave it.
            MainMenu menu = AtMainMenu();
            MatchState.HomeClub = ClubManager.Clubs[0];
            MatchState.VisitorClub = ClubManager.Clubs[5];
            MatchState.HomePads.Clear();
            MatchState.HomePads.Add(PadManager.GetPad(0));
            MatchState.VisitorPads.Clear();
            // Gameplay loads while the main menu is still on top. Fading that menu out and running
            // one frame lets the match screens take over before the body runs.
            GamePlay.LoadGamePlay();
            menu.FadeOut();
            game.Frame();
            try
            {
                body();
            }
            finally
            {
                // The finally block runs even when an assertion fails. Bodies that already left
                // the match through the post-game or pause menu have no gameplay screen left, so
                // the quit is skipped for them.
                if (MainGame.ActiveGameScreens.Contains(Play))
                    MatchState.QuitToMenu();
                AtMainMenu();
            }
        }

        /// <summary>
        /// Ends the faceoff at once: pad One presses before the pick and loses it.
        /// </summary>
        void FaceoffLost()
        {
            // Pressing A before the lit button is chosen counts as an early press. That gives the
            // faceoff to the visitors and ends faceoff mode in the same press, so play is running
            // when the caller goes on.
            game.Press(Buttons.A);
            Assert.False(Play.FaceOffMode);
        }

        /// <summary>
        /// Stands the other skaters in a row along the side boards, each side in its own half, and
        /// lets a frame pass so their sticks follow: for a second or two none can reach the skater
        /// to block his shot or check the ball off him, which the game leaves to chance, and the
        /// visitors cannot score.
        /// </summary>
        void SkatersAsideBut(Actor skater)
        {
            int n = 0;
            // Goalies stay put. Each other skater goes to x = 12, with z starting at -9.6 and
            // rising 2.4 per skater: n = 0 gives -9.6 and n = 4 gives 0. Multiplying by
            // Home.Direction mirrors the row when home attacks toward negative z.
            foreach (Actor other in ActorManager.AllActors.Where(a => a != skater && !a.IsGoalie))
                other.Position = new Vector3(12, 0, (-9.6f + 2.4f * n++) * Home.Direction);
            game.Frame();
        }

        void Flick(float x, float y)
        {
            // The right stick is held for two frames and then released. The tests use this short
            // flick toward the goal as a shot and a sideways flick as a body check.
            game.RightStick(x, y);
            game.Frames(2);
            game.RightStick(0, 0);
        }

        /// <summary>
        /// Passes (in effect) from a home skater to pad One's, 4 m out from the visitors' goal,
        /// who shoots, the goalie and skaters drawn aside: that close a shot has no spread, so it
        /// goes in.
        /// </summary>
        Actor ScoreForHome()
        {
            // The score is taken first, so the wait below ends on exactly one more home goal.
            int score = Home.Score;
            game.Until(() => !MatchState.ClockStopped, 200);
            Actor shooter = Human;
            // The shooter is placed at z 21 along home's attacking direction. That is 4 m short of
            // z 25, where the no-scorer test rolls the ball over the goal line.
            shooter.Position = new Vector3(0, 0, 21 * Home.Direction);
            SkatersAsideBut(shooter);
            // The ball goes to a home teammate first and then to the shooter. The ball therefore
            // holds a home passer, and the goal test expects that passer in Ball.AssistMan.
            Ball.Owner = Home.Players.First(a => a != shooter && !a.IsGoalie);
            Ball.Owner = shooter;
            game.Frames(3);
            // Visitor player 0, the goalie, is moved to x 5 and z 23, off to one side of the
            // shooter's line to goal.
            Play.VisitorTeam.Players[0].Position = new Vector3(5, 0, 23 * Home.Direction);
            Flick(0, 1);
            // Gives the shot up to 40 frames to go in, then returns whoever the ball recorded as
            // the scorer.
            game.Until(() => Home.Score == score + 1, 40);
            return Ball.GoalScorer;
        }

        /// <summary>
        /// Covers the club-picking screen. DPadRight changes the home club, A moves the arrow to
        /// the visitor column, DPadLeft changes the visitor club, B steps back to the home column,
        /// and two A presses copy both clubs into MatchState.
        /// </summary>
        [Fact]
        public void PickTeamsCyclesTheClubsPicksHomeThenVisitorAndBackReturns()
        {
            PickTeamsMenu menu = ToPickTeams();
            // The current home club's index is used so that the expected name wraps. With home on
            // the last club, (home + 1) % Length gives club 0.
            int home = Array.IndexOf(ClubManager.Clubs, PickTeamsMenu.HomeClub);
            game.Press(Buttons.DPadRight);
            Assert.Equal(ClubManager.Clubs[(home + 1) % ClubManager.Clubs.Length].Name, Caption(menu, 1));
            // Item 5 is the arrow. After A picks home it sits 0.525 further right, and B brings it
            // back to the position recorded here.
            float arrow = menu.GetItemByID(5).Position.X;
            game.Press(Buttons.A);
            Assert.Equal(arrow + 0.525f, menu.GetItemByID(5).Position.X, 3);
            game.Press(Buttons.DPadLeft);
            Assert.Equal(PickTeamsMenu.VisitorClub.Name, Caption(menu, 2));
            game.Press(Buttons.B);
            Assert.Equal(arrow, menu.GetItemByID(5).Position.X, 3);
            // The first A confirms the home pick again and the second confirms the visitor. Only
            // then are the clubs copied to MatchState and the sides screen opened.
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            Active<PickSidesMenu>();
            Assert.Same(PickTeamsMenu.HomeClub, MatchState.HomeClub);
            Assert.Same(PickTeamsMenu.VisitorClub, MatchState.VisitorClub);
            // Each B goes back one screen: sides to teams, then teams to the main menu.
            game.Press(Buttons.B);
            Active<PickTeamsMenu>();
            game.Press(Buttons.B);
            AtMainMenu();
        }

        /// <summary>
        /// On the sides screen, pad One's icon (item 1) starts at x 0.5. DPadRight moves it to 0.7,
        /// the visitors' side. Confirming leaves pad 0 as the only visitor pad and no home pads.
        /// Backing out resets the icon to 0.5.
        /// </summary>
        [Fact]
        public void PickSidesPutsPadOneOnTheChosenSideAndBackReturns()
        {
            ToPickTeams();
            game.Press(Buttons.A);
            game.Press(Buttons.A);
            PickSidesMenu sides = Active<PickSidesMenu>();
            GUIObject icon = sides.GetItemByID(1);
            game.Press(Buttons.DPadRight);
            Assert.Equal(0.7f, icon.Position.X, 3);
            game.Press(Buttons.A);
            Active<OptionsMenu>();
            Assert.Empty(MatchState.HomePads);
            Assert.Same(PadManager.GetPad(0), MatchState.VisitorPads.Single());
            game.Press(Buttons.B);
            sides = Active<PickSidesMenu>();
            Assert.Equal(0.5f, sides.GetItemByID(1).Position.X, 3);
            game.Press(Buttons.B);
            Active<PickTeamsMenu>();
            game.Press(Buttons.B);
            AtMainMenu();
        }

        [Fact]
        public void MatchOptionsStartTheMatchWithThem()
        {
            OptionsMenu options = ToOptions();
            // The camera type is saved so the finally block can restore it for later tests, since
            // Options outlives the match.
            Type camera = Options.CameraType;
            try
            {
                // Starting on the first options row, the presses go right, down, right, down,
                // right. The asserts after Start show their effect: quarter length 3, fatigue off,
                // fighting and auto line change on, and a different camera type.
                game.Press(Buttons.DPadRight);
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.DPadRight);
                game.Press(Buttons.DPadDown);
                game.Press(Buttons.DPadRight);
                StartFrom(options);
                Assert.Equal(3, Options.QuarterLength);
                Assert.False(Options.Fatigue);
                Assert.True(Options.Fighting && Options.AutoLineChange);
                // The camera controller of the loaded match already has the chosen type.
                Assert.IsType(Options.CameraType, GamePlay.MainCamera.Controller);
                Assert.NotEqual(camera, Options.CameraType);
                // A quarter length of 3 gives 3 × 60 = 180 seconds on the clock. The default
                // length of 2 gives the 120 that InMatch tests expect.
                Assert.Equal(180, MatchState.TimeLeft);
                Assert.Equal(1, MatchState.Quarter);
                Assert.True(Play.FaceOffMode && MatchState.ClockStopped);
                // HUD items 1 and 2 hold the home and visitor scores, items 3 and 4 the clubs'
                // short names, and item 7 the quarter as "1st".
                Assert.Equal(new[] { "0", "0", MatchState.HomeClub.ShortName, MatchState.VisitorClub.ShortName, "1st" },
                    new[] { 1, 2, 3, 4, 7 }.Select(id => Caption(HUD.Get(), id)));
            }
            finally
            {
                // Restores quarter length 2, fatigue on and the saved camera. It then quits,
                // because this match was started by the menus rather than by InMatch.
                Options.QuarterLength = 2;
                Options.Fatigue = true;
                Options.CameraType = camera;
                MatchState.QuitToMenu();
                AtMainMenu();
            }
        }

        /// <summary>
        /// A faceoff begins with no button chosen, shown as Buttons.Start, and all faceoff icons
        /// visible. Once a button is picked, its icon turns white. Pressing that button gives the
        /// faceoff to home, ends the stoppage, hides the icons and sends the ball off loose at a
        /// speed above 1.
        /// </summary>
        [Fact]
        public void TheLitButtonWinsTheFaceoffForThePressingSide()
        {
            InMatch(() =>
            {
                Assert.True(Play.FaceoffChoseButton == Buttons.Start && HUD.Get().FaceoffButtons.All(b => b.Visible));
                game.Until(() => Play.FaceoffChoseButton != Buttons.Start, 200);
                // The HUD's icons are indexed in the same order as GamePlay.FaceoffButtons, so the
                // chosen button's index finds its icon.
                Assert.Equal(Color.White, HUD.Get().FaceoffButtons[Array.IndexOf(GamePlay.FaceoffButtons, Play.FaceoffChoseButton)].Color);
                game.Press(Play.FaceoffChoseButton);
                Assert.Equal(Home.Direction, Play.FaceoffWinnerDirection);
                Assert.False(Play.FaceOffMode || MatchState.ClockStopped);
                Assert.True(HUD.Get().FaceoffButtons.All(b => !b.Visible));
                Assert.Null(Ball.Owner);
                Assert.True(Ball.Velocity.Length() > 1);
            });
        }

        /// <summary>
        /// Three faceoffs are all won by the visitors. The first has a press before the pick, the
        /// second a press of a button that is not lit, and the third no press at all, so the CPU
        /// side wins by itself and the clock starts.
        /// </summary>
        [Fact]
        public void AnEarlyOrWrongPressLosesTheFaceoffAndTheCpuSideReactsByItself()
        {
            InMatch(() =>
            {
                game.Press(Buttons.A);
                Assert.Equal(Play.VisitorTeam.Direction, Play.FaceoffWinnerDirection);
                Assert.False(Play.FaceOffMode);
                // A faceoff's own timed pick and CPU reaction run out before the next one starts.
                float end = MainGame.GameTimeStamp + 3500;
                game.Until(() => MainGame.GameTimeStamp > end, 200);

                // Scenario.FaceOff(null) begins a new faceoff while the match is already running.
                Scenario.FaceOff(null);
                game.Until(() => Play.FaceoffChoseButton != Buttons.Start, 200);
                // Any button other than the chosen one will do; the first such button in
                // FaceoffButtons is used.
                game.Press(GamePlay.FaceoffButtons.First(b => b != Play.FaceoffChoseButton));
                Assert.Equal(Play.VisitorTeam.Direction, Play.FaceoffWinnerDirection);
                // Waits 1000 ms of game time so this faceoff's own timing runs out before the next
                // faceoff starts.
                end = MainGame.GameTimeStamp + 1000;
                game.Until(() => MainGame.GameTimeStamp > end, 200);

                Scenario.FaceOff(null);
                game.Until(() => !Play.FaceOffMode, 200);
                Assert.Equal(Play.VisitorTeam.Direction, Play.FaceoffWinnerDirection);
                Assert.False(MatchState.ClockStopped);
            });
        }

        /// <summary>
        /// Exercises pad One's controls in one match: skating, passing, long and dive shots, a
        /// turn-then-shoot, body check, spin, poke check, and switching between skaters with A.
        /// </summary>
        [Fact]
        public void PadOneMovesPassesShootsChecksSpinsPokesAndSwitches()
        {
            InMatch(() =>
            {
                FaceoffLost();
                Actor carrier = Human;
                // The carrier starts at x -8, z 8 in home's attacking direction, then waits until
                // it is free to move, so the left stick drives it.
                carrier.Position = new Vector3(-8, 0, 8 * Home.Direction);
                SkatersAsideBut(carrier);
                Ball.Owner = carrier;
                game.Until(() => carrier.CNS.IsFreeToMove(), 60);
                Vector3 start = carrier.Position;
                game.LeftStick(1, 0);
                game.Frames(20);
                game.LeftStick(0, 0);
                // After 20 frames of full right stick, the carrier must have moved more than 0.3
                // from where it started.
                Assert.True((carrier.Position - start).Length() > 0.3f);

                // With the ball, A passes. The pass target must be a home player.
                game.Press(Buttons.A);
                game.Until(() => !carrier.HasBall, 60);
                Assert.Same(Home, carrier.CNS.PassTarget.MyTeam);
                // A catch back in the home half is over-and-back: play restarts 4 s later.
                game.Frames(30);
                // The play is over-and-back, so the test waits, for up to 200 frames, until the
                // clock runs again.
                game.Until(() => !MatchState.ClockStopped, 200);

                // A long shot from centre, then a dive shot.
                Actor shooter = Human;
                // From z 2, just past centre toward the visitors' goal, the upward flick is the
                // long shot. Shots counting to 1 confirms it.
                shooter.Position = new Vector3(0, 0, 2 * Home.Direction);
                SkatersAsideBut(shooter);
                Ball.Owner = shooter;
                game.Frames(3);
                Flick(0, 1);
                game.Until(() => Home.Shots == 1, 60);
                // Whether it goes in is chance: the shooter has the ball back before it gets there.
                Ball.Owner = shooter;
                game.Until(() => shooter.CNS.IsFreeToMove() && !MatchState.ClockStopped, 300);
                shooter = Human;
                SkatersAsideBut(shooter);
                Ball.Owner = shooter;
                game.Frames(3);
                // Holding the left trigger during the flick turns it into a dive shot, whose
                // animation name begins with SHOT_DIVE.
                game.Hold(Buttons.LeftTrigger, true);
                Flick(0, 1);
                game.Hold(Buttons.LeftTrigger, false);
                Assert.StartsWith("SHOT_DIVE", shooter.CNS.PlayingAnim.ToString());
                game.Until(() => Home.Shots == 2, 60);

                // A shot pressed facing away turns to the goal first, waiting out a spin begun meanwhile.
                Ball.Owner = shooter;
                game.Until(() => shooter.CNS.IsFreeToMove() && !MatchState.ClockStopped, 300);
                SkatersAsideBut(shooter);
                Ball.Owner = shooter;
                // Heading and world matrix are set so that the shooter faces its own end, with
                // forward along -Direction on the z axis.
                shooter.CNS.Heading = Home.Direction > 0 ? 0 : MathHelper.Pi;
                shooter.Matrix = Matrix.CreateWorld(shooter.Position, new Vector3(0, 0, -Home.Direction), Vector3.Up);
                // The handlers are called directly, a shot and then a spin, without a frame
                // between. The shot must still be taken within 150 frames.
                shooter.CNS.OnShotPressed();
                shooter.CNS.OnSpinPressed();
                game.Until(() => Home.Shots == 3, 150);

                Actor skater = Human;
                // Visitor player 3 is given the ball, so pad One's skater is defending when it
                // tries the checks.
                Ball.Owner = Play.VisitorTeam.Players[3];
                game.Frames(3);
                // Each pair is an input and the animation it must start. A sideways right-stick
                // flick gives a body check, B a spin, and X a poke check.
                foreach (var move in new[] { (Buttons.RightStick, Animations.Names.BODY_CHECK), (Buttons.B, Animations.Names.SPIN), (Buttons.X, Animations.Names.POKE_CHECK) })
                {
                    // Each press waits out the pad's 500 ms button queue of the one before.
                    float after = MainGame.GameTimeStamp + 600;
                    game.Until(() => MainGame.GameTimeStamp > after && skater.CNS.IsFreeToMove() && !MatchState.ClockStopped, 200);
                    SkatersAsideBut(skater);
                    // The ball is handed back to the same visitor before each move, so every move
                    // starts against a carrier.
                    Ball.Owner = Play.VisitorTeam.Players[3];
                    if (move.Item1 == Buttons.RightStick)
                        Flick(1, 0);
                    else
                        game.Press(move.Item1);
                    Assert.StartsWith(move.Item2.ToString(), skater.CNS.PlayingAnim.ToString());
                }
                // After the three moves, energy must have dropped below its full value of 1.
                Assert.True(skater.Energy < 1);

                game.Until(() => skater.CNS.IsFreeToMove(), 90);
                // Without the ball, A switches pad One to another skater. The old skater must drop
                // out of PadControlled.
                game.Press(Buttons.A);
                Assert.NotSame(skater, Human);
                Assert.False(skater.Brain.State is PadControlled);

                // With every other skater held by another pad, A has nobody to switch to.
                skater = Human;
                // Every home skater except the current one and the goalie is marked IsHuman after
                // the 600 ms queue wait. Pressing A then leaves Human unchanged.
                Actor[] held = Home.Players.Where(a => a != skater && !a.IsGoalie).ToArray();
                float later = MainGame.GameTimeStamp + 600;
                game.Until(() => MainGame.GameTimeStamp > later, 200);
                Array.ForEach(held, a => a.IsHuman = true);
                try
                {
                    game.Press(Buttons.A);
                    Assert.Same(skater, Human);
                }
                finally
                {
                    // The finally block clears the marks, so the rest of the match sees these
                    // skaters as CPU again even if an assert failed.
                    Array.ForEach(held, a => a.IsHuman = false);
                }
            });
        }

        /// <summary>
        /// The first part checks the states around a CPU carrier: the carrier in Offense, the home
        /// goalie in Goalie, and the home CPU skaters in Defense2. The carrier must then shoot
        /// within 300 frames. The second part checks one Offense step for a winger.
        /// </summary>
        [Fact]
        public void TheCpuCarriesAndShootsAndItsGoalieAndDefendersPlayTheirParts()
        {
            InMatch(() =>
            {
                FaceoffLost();
                Team cpu = Play.VisitorTeam;
                // Visitor player 1 is placed 14 m out along its own attacking direction and given
                // the ball.
                cpu.Players[1].Position = new Vector3(0, 0, 14 * cpu.Direction);
                Ball.Owner = cpu.Players[1];
                game.Frames(2);
                Assert.IsType<Offense>(cpu.Players[1].Brain.State);
                Assert.IsType<Goalie>(Home.Players[0].Brain.State);
                Assert.All(Home.Players.Skip(1).Where(a => !a.IsHuman), a => Assert.IsType<Defense2>(a.Brain.State));
                game.Until(() => cpu.Shots == 1, 300);

                // On a loose ball at centre that a teammate is nearer, a winger heads half way to
                // the middle of his side and 5 m up from the ball, whichever way his team attacks.
                Team team = Play.Teams.First(t => t.Direction < 0);
                // The team attacking toward negative z is used, so the expected point must come
                // out mirrored by Direction = -1.
                Actor wing = team.Players.First(a => (a.Role == 1 || a.Role == 2) && !a.IsHuman);
                Ball.Owner = null;
                Ball.Position = Vector3.Zero;
                Ball.Velocity = Vector3.Zero;
                // A teammate at z 1 is nearer the ball at the origin than the wing at z 8, which
                // sets up the "teammate is nearer" case.
                team.Players.First(a => a != wing && !a.IsGoalie).Position = new Vector3(0, 0, 1);
                wing.Position = new Vector3(0, 0, 8);
                wing.NeedLineChange = false;
                // Offense is forced, and OnBallBounce and one Update run directly without a frame.
                // DesiredMovement therefore comes only from this setup.
                wing.Brain.SetState(typeof(Offense));
                Offense offense = (Offense)wing.Brain.State;
                offense.OnBallBounce();
                offense.Update();
                Vector3 target = wing.Position + wing.CNS.DesiredMovement;
                // The expected point is (middle × 0.5, 0, 5) × Direction. For example, a side
                // middle of 4 with Direction -1 gives (-2, 0, -5). The tolerance is 0.001, and the
                // target is printed on failure.
                Assert.True(Vector3.Distance(new Vector3(offense.MY_SIDE.middle * 0.5f, 0, 5) * team.Direction, target) < 1e-3f, target.ToString());
            });
        }

        /// <summary>
        /// Covers the whole goal sequence: credit to scorer and passer, HUD captions, every actor
        /// celebrating, the celebration camera, a paused replay that A skips, and a new faceoff
        /// with the ball at centre.
        /// </summary>
        [Fact]
        public void AGoalIsCreditedCelebratedReplayedAndFollowedByAFaceoff()
        {
            InMatch(() =>
            {
                // The shared HUD set up again, as at the start of another match, credits the goal the same.
                HUD.Get().Init();
                FaceoffLost();
                Actor scorer = ScoreForHome();
                Actor passer = Ball.AssistMan;
                Assert.Contains(passer, Home.Players.Where(a => a != scorer));
                Assert.Equal(1, scorer.Stats.Goals);
                Assert.Equal(1, passer.Stats.Assists);
                Assert.Equal("1", Caption(HUD.Get(), 1));
                // Items 1 and 2 after HUD item 12 are the goal and assist lines. Each holds the
                // player's full name, two spaces and the count in parentheses.
                Assert.Equal("Goal: " + scorer.ClubPlayer.FullName + "  (1)", Caption(HUD.Get(), 12, 1));
                Assert.Equal("Assist: " + passer.ClubPlayer.FullName + "  (1)", Caption(HUD.Get(), 12, 2));
                Assert.True(MatchState.ClockStopped);
                // The clock is stopped, and every actor, home or visitor, is in CelebrateGoal.
                Assert.All(ActorManager.AllActors, a => Assert.IsType<CelebrateGoal>(a.Brain.State));

                game.Until(() => GamePlay.MainCamera.Controller is CelebCam, 100);
                // The celebration camera comes first. The replay starts within 400 frames, pauses
                // gameplay and uses ReplayCamera.
                game.Until(() => GameRecorder.IsPlayingBack, 400);
                Assert.True(GamePlay.Paused);
                Assert.IsType<ReplayCamera>(GamePlay.MainCamera.Controller);
                game.Frames(5);
                // Five frames into the replay, A ends it and unpauses the game.
                game.Press(Buttons.A);
                Assert.False(GameRecorder.IsPlayingBack || GamePlay.Paused);
                game.Until(() => Play.FaceOffMode, 10);
                // The next faceoff must come within 10 frames, with the ball within 0.1 of centre
                // on the x–z plane; its height is ignored.
                Assert.True(new Vector2(Ball.Position.X, Ball.Position.Z).Length() < 0.1f);
            });
        }

        [Fact]
        public void AGoalWithNoScorerStillCountsWithBlankLabels()
        {
            InMatch(() =>
            {
                FaceoffLost();
                game.Frames(3);
                // Nobody has had the ball (as after boot): it rolls over the visitors' goal line.
                Ball.Owner = null;
                // The goal and assist records are cleared, so no player can be credited.
                Ball.GoalScorer = null;
                Ball.AssistMan = null;
                // The ball starts at z 25 on home's attacking side, moving 10 per second further
                // along that direction, so it crosses the visitors' goal line.
                Ball.Position = new Vector3(0.3f, 0.5f, 25.0f * Home.Direction);
                Ball.Velocity = new Vector3(0, 0, 10 * Home.Direction);
                game.Until(() => MatchState.ClockStopped, 30);
                // Ten frames pass after the stoppage before the score and HUD are read.
                game.Frames(10);
                Assert.Equal(1, Home.Score);
                Assert.Equal("", Caption(HUD.Get(), 12, 1));
                Assert.Equal("", Caption(HUD.Get(), 12, 2));
            });
        }

        /// <summary>
        /// Each quarter is run out in turn. The clock must stop at exactly 0, and CPU actors must
        /// go to Dummy. Ends swap and the clock resets to 120. A halftime menu comes after the 2nd
        /// quarter, and the label reads "OT" after the 4th, since the score is still 0–0.
        /// </summary>
        [Fact]
        public void QuartersHalftimeAndOvertimeOnATie()
        {
            InMatch(() =>
            {
                for (int quarter = 1; quarter <= 4; quarter++)
                {
                    FaceoffLost();
                    game.Frames(2);
                    // A tenth of a second left runs out within a few frames.
                    MatchState.TimeLeft = 0.1f;
                    game.Until(() => MatchState.TimeLeft == 0, 200);
                    Assert.True(MatchState.ClockStopped);
                    Assert.All(ActorManager.AllActors.Where(a => !a.IsHuman), a => Assert.IsType<Dummy>(a.Brain.State));
                    float direction = Home.Direction;
                    game.Until(() => MatchState.Quarter == quarter + 1, 200);
                    // Home's Direction is read before the quarter changes and must come back
                    // negated.
                    Assert.Equal(-direction, Home.Direction);
                    Assert.Equal(120, MatchState.TimeLeft);
                    if (quarter == 2)
                    {
                        PostGameMenu half = Active<PostGameMenu>();
                        Assert.Equal("HALFTIME", Caption(half, 3));
                        Assert.True(GamePlay.Paused);
                        // A on the halftime menu returns to the HUD and unpauses the game.
                        game.Press(Buttons.A);
                        game.Until(() => game.Top is HUD && !GamePlay.Paused, 100);
                    }
                    game.Until(() => Play.FaceOffMode, 100);
                    Assert.Equal(new[] { "2nd", "3rd", "4th", "OT" }[quarter - 1], Caption(HUD.Get(), 7));
                }
            });
        }

        [Fact]
        public void AnOvertimeGoalEndsTheGameWithItsSummaryThenTheMainMenuAndANewMatchStartsClean()
        {
            InMatch(() =>
            {
                FaceoffLost();
                // Quarter 5 is overtime, so the next goal ends the game. Two body checks are set
                // so they show in the summary.
                MatchState.Quarter = 5;
                Home.BodyChecks = 2;
                ScoreForHome();
                // Shots and saves are read after the goal, so they include the winning shot.
                int shots = Home.Shots;
                int saves = Play.VisitorTeam.Saves;
                game.Until(() => GameRecorder.IsPlayingBack, 400);
                game.Press(Buttons.A);
                // After the replay is skipped, home skaters celebrate the win in CelebrateWin;
                // goalies are excluded.
                Assert.All(Home.Players.Where(a => !a.IsGoalie), a => Assert.IsType<CelebrateWin>(a.Brain.State));
                PostGameMenu end = Active<PostGameMenu>();
                Assert.Equal("END OF GAME", Caption(end, 3));
                // The ten labels after item 1 are the two club names, then home and visitor pairs
                // for each stat. Goals are 1 and 0, shots are home's count and 0, saves are 0 and
                // the visitors' count, and body checks are 2 and 0.
                Assert.Equal(new[] { Home.Club.Name, Play.VisitorTeam.Club.Name, "1", "0", shots.ToString(), "0", "0", saves.ToString(), "2", "0" },
                    Enumerable.Range(0, 10).Select(i => Caption(end, 1, i)));
                game.Press(Buttons.A);
                // Gameplay is gone from the active screens, so InMatch's finally skips its own
                // quit.
                AtMainMenu();
                Assert.DoesNotContain(Play, MainGame.ActiveGameScreens);
            });
            // A second match from InMatch must start clean. The clock reads 1st quarter with 120
            // left, all team counters and line indices are zero, no player has goals or assists,
            // and there is no pause, replay or fight. After the faceoff, the clock runs.
            InMatch(() =>
            {
                Assert.Equal(1, MatchState.Quarter);
                Assert.Equal(120, MatchState.TimeLeft);
                Assert.All(Play.Teams, t => Assert.Equal(0, t.Score + t.Shots + t.Saves + t.BodyChecks + t.CurrentLine));
                Assert.All(Home.Club.Players, p => Assert.Equal(0, p.GameStats.Goals + p.GameStats.Assists));
                Assert.False(GamePlay.Paused || GameRecorder.IsPlayingBack || MatchState.FightMode);
                FaceoffLost();
                game.Frames(30);
                Assert.False(MatchState.ClockStopped);
                Assert.True(MatchState.TimeLeft < 120);
            });
        }

        /// <summary>
        /// Two violations. Carrying the ball back behind centre gives it to visitor player 1.
        /// Letting the 30-second shot clock run out gives it to home player 1 and makes home the
        /// offensive team.
        /// </summary>
        [Fact]
        public void TheShotClockAndOverAndBackGiveTheBallToTheOtherSide()
        {
            InMatch(() =>
            {
                FaceoffLost();
                Actor carrier = Home.Players[2];
                // At z 5 in home's attacking direction the ball counts as over half; moving the
                // carrier to -4 takes it back.
                carrier.Position = new Vector3(0, 0, 5 * Home.Direction);
                Ball.Owner = carrier;
                game.Frames(3);
                Assert.True(Ball.BallWasOverHalf);
                carrier.Position = new Vector3(0, 0, -4 * Home.Direction);
                game.Frames(2);
                // HUD item 8 shows the violation notice. Controls stay blocked until play
                // restarts.
                Label notice = (Label)HUD.Get().GetItemByID(8);
                Assert.Equal("OVER AND BACK VIOLATION", notice.Caption);
                Assert.True(notice.Visible && MatchState.ClockStopped && MatchState.BlockedControls);
                Assert.Same(Play.VisitorTeam.Players[1], Ball.Owner);
                // Each side lines up in its own formation, in its own attacking half.
                Assert.All(Play.Teams.SelectMany(t => t.Players).Where(a => !a.IsGoalie && a != Ball.Owner),
                    a => Assert.True(a.Position.Z * a.MyTeam.Direction > 0.5f, a.Position.ToString()));
                game.Until(() => !MatchState.ClockStopped, 200);
                Assert.False(notice.Visible || MatchState.BlockedControls);
                // After the restart the shot clock reads 30, compared with a tolerance of 0
                // digits.
                Assert.Equal(30, MatchState.ShotClock, 0);

                game.Frames(10);
                Assert.True(MatchState.ShotClock < 30);
                // 0.05 seconds left runs out within two frames.
                MatchState.ShotClock = 0.05f;
                game.Frames(2);
                Assert.Equal("SHOT CLOCK VIOLATION", notice.Caption);
                Assert.Same(Home.Players[1], Ball.Owner);
                Assert.Same(Home, MatchState.OffensiveTeam);
            });
        }

        /// <summary>
        /// Shoulder presses choose the next line; the change itself waits for the faceoff. A
        /// carrier whose energy drops to 0.4 changes lines on its own.
        /// </summary>
        [Fact]
        public void ShouldersChangeLinesAtTheNextFaceoffAndATiredCarrierChangesThemByItself()
        {
            InMatch(() =>
            {
                FaceoffLost();
                game.Frames(3);
                game.Press(Buttons.RightShoulder);
                game.Press(Buttons.RightShoulder);
                game.Press(Buttons.LeftShoulder);
                Assert.Equal(1, Home.CurrentLine);
                Assert.Equal(MatchState.HomeClub.Name.Substring(0, 3).ToUpper() + ": Line 2", Caption(HUD.Get(), 10));
                Assert.All(Home.Players.Skip(1), a => Assert.True(a.NeedLineChange));
                float energy = Home.Players[3].Energy;
                game.Frames(10);
                // Energy falls within 10 frames, since fatigue is back on by default.
                Assert.True(Home.Players[3].Energy < energy);

                Scenario.FaceOff(null);
                Assert.Equal(Home.Club.GetLine(1).Take(5), Home.Players.Skip(1).Select(a => a.ClubPlayer));
                Assert.Same(Home.Club.GetLine(0)[5], Home.Players[0].ClubPlayer);

                FaceoffLost();
                Actor carrier = Home.Players[2];
                Ball.Owner = carrier;
                // Energy of 0.4 makes the home carrier change lines by itself, taking CurrentLine
                // from 1 to 2.
                carrier.Energy = 0.4f;
                game.Frames(3);
                Assert.Equal(2, Home.CurrentLine);
            });
        }

        [Fact]
        public void YPicksAFightThatEndsInAKnockoutAndAFaceoff()
        {
            InMatch(() =>
            {
                FaceoffLost();
                game.Frames(3);
                // Tries at most 8 times and stops as soon as FightMode is set.
                for (int tries = 0; tries < 8 && !MatchState.FightMode; tries++)
                {
                    Actor me = Human;
                    Actor them = Play.VisitorTeam.Players.First(a => !a.IsGoalie && !a.HasBall);
                    // The loose ball behind pad One's skater draws the opponent onto him.
                    Ball.Owner = null;
                    // The loose ball at z 2 lies behind pad One's skater at z 5, and the opponent
                    // starts 1.1 ahead at z 6.1.
                    Ball.Position = new Vector3(0, 0, 2);
                    Ball.Velocity = Vector3.Zero;
                    me.Position = new Vector3(0, 0, 5);
                    them.Position = new Vector3(0, 0, 6.1f);
                    game.Frames(2);
                    // The stick is pushed toward the opponent while Y is pressed, and held for six
                    // frames.
                    game.LeftStick(0, 1);
                    game.Press(Buttons.Y);
                    game.Frames(6);
                    game.LeftStick(0, 0);
                }
                Assert.True(MatchState.FightMode && MatchState.ClockStopped);
                Actor[] fighters = { MatchState.Fighter1, MatchState.Fighter2 };
                // One fighter is steered by pad One through FightPad and the other by FightAI,
                // under FightCamera.
                Assert.Contains(fighters, f => f.Brain.State is FightPad);
                Assert.Contains(fighters, f => f.Brain.State is FightAI);
                Assert.IsType<FightCamera>(GamePlay.MainCamera.Controller);
                // HUD items 15 and 16 show the fighters' last names. Both lists are sorted, since
                // the items are not paired with a fixed fighter.
                Assert.Equal(new[] { MatchState.Fighter1.ClubPlayer.LastName, MatchState.Fighter2.ClubPlayer.LastName }.OrderBy(n => n),
                    new[] { Caption(HUD.Get(), 15), Caption(HUD.Get(), 16) }.OrderBy(n => n));
                // Presses A every two frames, at most 60 times, until one fighter's HP reaches 0.
                for (int i = 0; i < 60 && fighters.All(f => f.CurrentHP > 0); i++)
                {
                    game.Press(Buttons.A);
                    game.Frames(2);
                }
                Actor loser = fighters.Single(f => f.CurrentHP <= 0);
                Assert.StartsWith("FIGHT_FALL", loser.CNS.PlayingAnim.ToString());
                game.Until(() => Play.FaceOffMode, 200);
                Assert.False(MatchState.FightMode || fighters.Any(f => f.FightMode));
                Assert.True(loser.Energy < 0.1f);
                // The loser's energy falls below 0.1, while the winner's is still exactly 1.
                Assert.Equal(1, fighters.Single(f => f != loser).Energy);
            });
        }

        [Fact]
        public void PauseResumesChangesTheCameraEditsLinesAndQuitsOnYes()
        {
            // The camera type is saved and restored after the match, because the pause menu
            // changes Options.
            Type camera = Options.CameraType;
            InMatch(() =>
            {
                FaceoffLost();
                game.Frames(3);
                game.Press(Buttons.Start);
                PauseMenu pause = Active<PauseMenu>();
                // The clock must read the same value after five frames while paused.
                float time = MatchState.TimeLeft;
                game.Frames(5);
                Assert.True(GamePlay.Paused);
                Assert.Equal(time, MatchState.TimeLeft);

                game.Press(Buttons.DPadDown);
                // The second row's right press changes the camera type. The controller switches at
                // once, even while paused.
                game.Press(Buttons.DPadRight);
                Assert.NotEqual(camera, Options.CameraType);
                Assert.IsType(Options.CameraType, GamePlay.MainCamera.Controller);

                game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                EditLinesMenu lines = Active<EditLinesMenu>();
                game.Press(Buttons.RightTrigger);
                Assert.Equal("Line: 2", Caption(lines, 2));
                ClubPlayer first = MatchState.HomeClub.GetLine(1)[0];
                game.Press(Buttons.A);
                Assert.NotSame(first, MatchState.HomeClub.GetLine(1)[0]);
                Assert.Equal(MatchState.HomeClub.GetLine(1)[0].FullName, ((DoubleLabel)lines.GetItemByID(1)).CaptionRight);
                game.Press(Buttons.B);
                pause = Active<PauseMenu>();

                game.Press(Buttons.Start);
                game.Until(() => game.Top is HUD && !GamePlay.Paused, 200);
                game.Frames(5);
                Assert.True(MatchState.TimeLeft < time);

                game.Press(Buttons.Start);
                pause = Active<PauseMenu>();
                // Quit asks for confirmation. B cancels back to the same pause menu instance. A on
                // the second dialog confirms, reaching the main menu with gameplay removed.
                while (pause.SelectedObject.CallBackFunctionName != "OnQuit")
                    game.Press(Buttons.DPadDown);
                game.Press(Buttons.A);
                Active<DialogBox>();
                game.Press(Buttons.B);
                Assert.Same(pause, Active<PauseMenu>());
                game.Press(Buttons.A);
                Active<DialogBox>();
                game.Press(Buttons.A);
                Active<MainMenu>();
                Assert.DoesNotContain(Play, MainGame.ActiveGameScreens);
            });
            Options.CameraType = camera;
        }
    }
}
