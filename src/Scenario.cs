/*
 * Static setups that put the ball, players, brains, camera, HUD and crowd audio into a known state
 * for a game situation: a test shot, a fight, a reset after a violation, a face-off and a passing
 * drill. Each works on ActorManager.AllActors directly and places players by Role through offset
 * tables scaled by the team's Direction. It then reassigns pad control by fixed actor indices. The
 * fight and violation setups block controls and schedule a callback that unblocks them later.
 * DefaultScenario holds a setup callback and is re-pointed by BallShot.
 */
using System;
using Microsoft.Xna.Framework;
using PRIRATIX.BrainState;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace PRIRATIX
{
    public class Scenario
    {
        #region Initializers and Precursory Actor Creation Methods
        /// <summary>
        /// Shortcut to the shared actor array; the index-based code below depends on its order.
        /// </summary>
        static Actor[] Actors
        {
            get
            {
                return ActorManager.AllActors;
            }
        }

        public static void Init()
        {
        }
        #endregion

        //
        // Scenario setups for environment/match
        //
        #region Scenario Set Up Methods
        /// <summary>
        /// Ball shot default scenario
        /// </summary>
        /// <param name="unused">unused var</param>
        public static void BallShot(object unused)
        {
            Ball.GoalPhysics = false;
            // Settings come through Tweaker, so they are cached under a key built from the type
            // and the name ballShot and loaded only once.
            ScenarioSettings settings = (ScenarioSettings)Tweaker.LoadSettings("ballShot", typeof(ScenarioSettings));

            Ball.Owner = null;
            foreach (Actor actor in Actors)
            {
                // Every actor is frozen first, then actor 1 alone is driven by pad 0.
                actor.Brain.SetState(typeof(Dummy));
            }
            Actors[1].Brain.SetStateSpecific(new PadControlled(PadManager.GetPad(0)));

            Ball.Position = settings.BallPos;
            Ball.Velocity = settings.BallVel;

            // Records this setup as the default callback again.
            DefaultScenario = new CallBackFunction(BallShot);
            Ball.Trail.TurnOn();
        }

        public static void Fight(Actor fighter1, Actor fighter2)
        {
            // The loop runs once for fighter1 and once for fighter2, giving each a FightPad from
            // the pad already driving it, else a random pad of its team, or FightAI if the team
            // has no pads.
            Actor turn = fighter1;
            GamePlay.Get().Rest(-1);

            for( int i = 0; i < 2; i++ )
            {
                if (turn.Brain.State is PadControlled)
                {
                    turn.Brain.SetStateSpecific(new FightPad((turn.Brain.State as PadControlled).Pad));
                }
                else
                    if (turn.MyTeam.ControlPads.Count > 0)
                    {
                        turn.Brain.SetStateSpecific(new FightPad(turn.MyTeam.ControlPads[PRIRATIXMath.RandomInt(0, turn.MyTeam.ControlPads.Count - 1)]));
                    }
                    else
                    {
                        turn.Brain.SetState(typeof(FightAI));
                    }
                

                turn = fighter2;
            }

            // Puts the ball well below the players' height so it plays no part in the fight.
            Ball.Position = new Vector3(-10, -20, 0); 

            int idx;
            Actor player;
            for (idx = 0; idx < Actors.Length; idx++)
            {
                player = Actors[idx];
                // Bystanders watch; each actor then gets a slot on a circle of radius 6 around the
                // origin at angle idx * 2π / N plus up to 0.2 random radians, e.g. with 12 actors
                // actor 3 sits near π/2. Goalies keep their place but still turn toward the
                // centre.
                if (!(player.Brain.State is FightAI) && !(player.Brain.State is FightPad))
                    player.Brain.SetState(typeof(WatchFight));
                Matrix rot = Matrix.CreateRotationY(idx * MathHelper.TwoPi / Actors.Length + PRIRATIXMath.RandomFloat(0, 0.2f));
                if (!player.IsGoalie)
                    player.Position = Vector3.Transform(new Vector3(6, 0, 0), rot);
                player.CNS.DesiredFacingDirection = -player.Position;
            }

            // Placed after the circle loop, so the fighters' circle slots are overwritten by
            // positions 3 apart across the origin.
            fighter1.Position = new Vector3(-1.5f, 0, 0);
            fighter2.Position = new Vector3(1.5f, 0, 0);

            fighter1.FightMode = true;
            fighter2.FightMode = true;
            fighter1.StickFall();
            fighter2.StickFall();

            fighter1.CNS.FightReset();
            fighter2.CNS.FightReset();

            MatchState.StartFightMode(fighter1, fighter2);

            GamePlay.MainCamera.Controller = new FightCamera();

            // Controls stay blocked until UnblockFight runs from the real-time scheduler after a
            // delay of 2000.
            MatchState.BlockedFightControls = true;

            EventScheduler.ScheduleFunctionRealTime(new CallBackFunction(UnblockFight), null, 2000);

            HUD.Get().SetFight();
        }

        private static void UnblockFight(object unused)
        {
            MatchState.BlockedFightControls = false;
        }

        public static void ViolationReset(Team ballTeam)
        {
            // Rows are indexed by Role, with X at Role * 2 and Z at Role * 2 + 1, both multiplied
            // by the team's Direction; with Direction -1, Role 4 lands at (10, 0, -7).
            float[] positions = new float[]
                 {  //pos.X    pos.Z
			         0,      -25.1f,    //goalie
                     0.35f,      1.0f,
                    -5f,        15f,
                    5f,         15f,
                    -10f,       7f,    //wing
                    10f,        7f    };   //wing

            // Stop clock
            MatchState.ClockStopped = true;
            Ball.BallWasOverHalf = false;
            Ball.GoalPhysics = false;
            MatchState.FightMode = false;
            MatchState.BlockedControls = true;
            foreach (Actor player in Actors)
            {
                // Goalies keep their position and state; every other player is stopped, has fight
                // and left-hand modes cleared, turns toward the origin and is handed to AI.
                if (!player.IsGoalie)
                {
                    player.Position = new Vector3(positions[player.Role * 2 + 0] * player.MyTeam.Direction, 0, positions[player.Role * 2 + 1] * player.MyTeam.Direction);
                    player.Velocity = Vector3.Zero;
                    player.CNS.SnapVelTime = 0;
                    player.CNS.AnimationPlayer.LeftHandMode = false;
                    player.FightMode = false;
                    player.CNS.DesiredFacingDirection = -player.Position;
                    player.Brain.SetState(typeof(AI));
                    player.CNS.AnimationPlayer.BlendClip(Animations.Names.IDLE_WITH_BALL, 0.3f);
                 }
            }

            Team team;
            int idx;

            // Pads override AI by fixed index: home pad i drives actor 1 + i and visitor pad i
            // drives actor 7 + i.
            team = GamePlay.Get().HomeTeam;
            for (idx = 0; idx < team.ControlPads.Count; idx++)
                Actors[1 + idx].Brain.SetStateSpecific(new PadControlled(team.ControlPads[idx]));
            team = GamePlay.Get().VisitorTeam;
            for (idx = 0; idx < team.ControlPads.Count; idx++)
                Actors[7 + idx].Brain.SetStateSpecific(new PadControlled(team.ControlPads[idx]));

            // The ball goes to ballTeam's second player, who is then moved to Z = -Direction * 10,
            // overriding its role slot.
            Ball.Owner = ballTeam.Players[1];
            Ball.Owner.Position = new Vector3(0, 0, -Ball.Owner.MyTeam.Direction * 10);

            Ball.Position = Vector3.Zero;
            Ball.Velocity = Vector3.Zero;

            GamePlay.MainCamera.Controller = (CameraController)Activator.CreateInstance(Options.CameraType);

            // Clock and controls stay stopped until ViolationReset2 runs after a delay of 4000.
            EventScheduler.ScheduleFunction(new SimpleCallBackFunction(ViolationReset2), 4000);

            MatchState.OffensiveTeam = Ball.Owner.MyTeam;
            // Crowd sound follows possession: offense cheering when the home team holds the ball,
            // defense otherwise, with the ambient track stopped either way.
            if (Ball.Owner.MyTeam == GamePlay.Get().HomeTeam)
            {
                Audio.Play(Audio.Sounds.CrowdOffense);
                Audio.Stop(Audio.Sounds.CrowdDefense);
                Audio.Stop(Audio.Sounds.CrowdAmbient2);
            }
            else
            {
                Audio.Play(Audio.Sounds.CrowdDefense);
                Audio.Stop(Audio.Sounds.CrowdOffense);
                Audio.Stop(Audio.Sounds.CrowdAmbient2);
            }
        }

        private static void ViolationReset2()
        {
            MatchState.BlockedControls = false;
            MatchState.ClockStopped = false;
        }

        public static void FaceOff(object unused)
        {
            // Same layout scheme as ViolationReset's table but with Z negated, and the Role 1 slot
            // at (0.25, -0.75) beside the centre spot.
            float[] positions = new float[]
                 {  //pos.X    pos.Z
			         0,      -25.1f,    //goalie
                     0.25f,      -0.75f,
                    -5f,        -15f,
                    5f,         -15f,
                    -10f,       -7f,    //wing
                    10f,        -7f    };   //wing

            Ball.GoalPhysics = false;
            Ball.BallWasOverHalf = false;
            MatchState.FightMode = false;
            MatchState.ResetShotClock();
            MatchState.BlockedControls = false;
            HUD.Get().UpdateTime();
            MatchState.OffensiveTeam = null;

            Audio.Stop(Audio.Sounds.CrowdOffense);
            Audio.Stop(Audio.Sounds.CrowdDefense);

            // Unlike ViolationReset, every actor including goalies is placed here, and each
            // performs a line change before the face-off.
            foreach (Actor player in Actors)
            {
                player.Position = new Vector3(positions[player.Role * 2 + 0] * player.MyTeam.Direction, 0, positions[player.Role * 2 + 1] * player.MyTeam.Direction);
                player.Velocity = Vector3.Zero;
                player.CNS.SnapVelTime = 0;
                player.CNS.AnimationPlayer.LeftHandMode = false;
                player.FightMode = false;
                player.CNS.DesiredFacingDirection = -player.Position;
                player.Brain.SetState(typeof(AI));
                player.PerformLineChange();
            }

            // Player 1 of each team takes the face-off.
            GamePlay.Get().Teams[0].Players[1].CNS.FaceOff();
            GamePlay.Get().Teams[1].Players[1].CNS.FaceOff();

            GamePlay.Get().StartFaceOff();
            
            Audio.Play(Audio.Sounds.CrowdAmbient2);

            Team team;
            int idx;

            team = GamePlay.Get().HomeTeam;
            for (idx = 0; idx < team.ControlPads.Count; idx++)
                Actors[1 + idx].Brain.SetStateSpecific(new PadControlled(team.ControlPads[idx]));
            team = GamePlay.Get().VisitorTeam;
            for (idx = 0; idx < team.ControlPads.Count; idx++)
                Actors[7 + idx].Brain.SetStateSpecific(new PadControlled(team.ControlPads[idx]));

            // The ball is reset after StartFaceOff, leaving it free at the origin with no owner.
            Ball.Owner = null;
            Ball.Position = Vector3.Zero;
            Ball.Velocity = Vector3.Zero;

            // The controller is built fresh from the type chosen in Options, replacing whatever
            // controller was set, such as a FightCamera.
            GamePlay.MainCamera.Controller = (CameraController)Activator.CreateInstance(Options.CameraType);
        }



        #endregion

        //
        // Custom scenarios
        //
        #region Custom Scenarios
        /// <summary>
        /// Passing drill with the ball under the player control
        /// </summary>
        public static void PassingCircle()
        {
            // Actors are spaced evenly on a circle of radius 8; with 12 actors each step is π/6,
            // so actor k sits at angle k * π/6.
            float actorStepAngle = 2 * (float)Math.PI / ActorManager.AllActors.Length;
            float currentStepAngle = 0;

            foreach (Actor player in ActorManager.AllActors)
            {
                Vector3 newPosition = new Vector3(8, 0, 0);
                newPosition = Vector3.Transform(newPosition, Matrix.CreateRotationY(currentStepAngle));
                player.Position = newPosition;
                currentStepAngle += actorStepAngle;
                player.Brain.SetState(typeof(BrainState.AI));
            }

            //put this guy in control
            ActorManager.AllActors[1].Brain.SetStateSpecific(new PadControlled(PadManager.GetPad(0)));
            
            //and the ball!
            Ball.Owner = ActorManager.AllActors[1];
        }
        #endregion


        #region Controller Initialization
        /// <summary>
        /// Hands each team's control pads to its first players; all others stay computer controlled.
        /// </summary>
        public static void AssignControllers()
        {
            foreach (Team team in GamePlay.Get().Teams)
            {
                foreach (Actor player in team.Players)
                {
                    // Every player is reset to Dummy and non-human before pads are handed out, so
                    // any earlier pad assignment is dropped.
                    player.Brain.SetState(typeof(BrainState.Dummy));
                    player.IsHuman = false;
                }

                int idx = 0;
                if (team.ControlPads != null)
                {
                    // Pads go to players in order, so pad i drives Players[i]; a null pad list
                    // leaves the whole team as Dummy.
                    foreach (VirtualPad p in team.ControlPads)
                    {
                        team.Players[idx].IsHuman = true;
                        team.Players[idx++].Brain.SetStateSpecific(new PadControlled(p));
                    }

                }
            }
        }
        #endregion
        /// <summary>
        /// Starts as BallShot.
        /// </summary>
        public static CallBackFunction DefaultScenario = new CallBackFunction(BallShot);
    }
}
