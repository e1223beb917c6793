/*
 * Simulates the single shared ball as static state: its position, velocity, owner, and the scoring
 * bookkeeping that ownership changes drive. Each frame, Update does one of two things: it glues
 * the ball to its owner's stick, or it runs free flight. In free flight, CollideWithPlayers may
 * hand the ball to an actor first, and then ground, goal-mouth, net, wall and corner responses are
 * applied in turn. Passes, shots and knock-loose events set Velocity and clear Owner, and every
 * ownership change goes through the Owner setter, which notifies all actor brains, tracks scorer
 * and assist, and resets the shot clock. Init must run before Draw or Update, since they use the
 * model, effect parameters and Trail it creates.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class Ball
    {
        /// <summary>
        /// Gravity in units per second squared, shared by flight integration in Update and the
        /// trajectory maths in TargetGroundspeed and GetPredictedHeight so predictions follow the
        /// same curve as the simulation.
        /// </summary>
        static float GRAVITY = 9.8f;

        /// <summary>
        /// Set once the ball crosses a goal line inside the mouth; from then on Update keeps it
        /// inside the goal volume instead of treating the net as an obstacle. Nothing in this class
        /// clears it.
        /// </summary>
        public static bool GoalPhysics = false;

        public static Vector3 Position = new Vector3(0, 5, 0);
        /// <summary>
        /// Radius also scales the unit model in Init and offsets every floor and wall clamp in
        /// Update.
        /// </summary>
        public static float Radius = 0.04f;
        public static Vector3 Velocity;

        /// <summary>
        /// Last non-null owner; it is not cleared when the ball goes loose, so a loose ball
        /// regained by the same team does not reset the shot clock.
        /// </summary>
        public static Actor PreviousOwner = null;
        /// <summary>
        /// GoalScorer is the most recent owner and AssistMan the owner before it, kept only when
        /// that player is a different teammate; both shift on every non-null assignment of Owner.
        /// </summary>
        public static Actor GoalScorer = null;
        public static Actor AssistMan = null;

        /// <summary>
        /// Cleared whenever possession passes to the other team; nothing in this class sets it.
        /// </summary>
        public static bool BallWasOverHalf = false;

        private static Actor m_Owner = null;
        public static Actor Owner
        {
            get { return m_Owner; }
            set
            {
                // Notifications and the name timer fire only on a real change, and brains are told
                // before m_Owner is replaced, so inside OnNewBallOwner the Owner property still
                // returns the old holder.
                if (m_Owner != value)
                {
                    // tell brains that the ball has a new owner
                    foreach (Actor A in ActorManager.AllActors)
                    {
                        A.Brain.State.OnNewBallOwner(value);
                    }

                    // A holder losing the ball is stamped with the current game time. In the else
                    // branch the ball was loose, so value is non-null because it differs from
                    // null; a BallInterp of 1 makes Update start the ball at its current spot and
                    // blend it toward the stick.
                    if (m_Owner != null)
                    {
                        m_Owner.GotBallTimeStamp = MainGame.GameTimeStamp;
                    }
                    else
                    {
                        value.BallInterp = 1;
                    }
                    ActorManager.ShowNameTimer = 2.1f;
                }

                // The bookkeeping below runs on every non-null assignment, even an unchanged
                // owner; reassigning the same player moves him into AssistMan, and the same-player
                // check then clears it.
                m_Owner = value;
                if (m_Owner != null)
                {
                    AssistMan = GoalScorer;
                    GoalScorer = m_Owner;
                    if (AssistMan != null)
                    {
                        // Example: teammate A loses the ball and teammate B picks it up, so
                        // GoalScorer becomes B and AssistMan A; if an opponent touched it in
                        // between, AssistMan is that opponent and is dropped.
                        if (AssistMan.MyTeam != GoalScorer.MyTeam ||
                            AssistMan == GoalScorer)
                        {
                            // Not an assit- either opponent or goal scorer already got ball before
                            AssistMan = null;
                        }
                    }

                    // While the clock runs, possession changes only when the new owner's team
                    // differs from PreviousOwner's, which resets the shot clock and half-court
                    // flag and switches the crowd loop to offense for the home team or defense
                    // otherwise.
                    if (!MatchState.ClockStopped)
                    {
                        // shot clock reset logic
                        if ((PreviousOwner == null) || (PreviousOwner.MyTeam != m_Owner.MyTeam))
                        {
                            MatchState.ResetShotClock();
                            BallWasOverHalf = false;
                            if (m_Owner.MyTeam == GamePlay.Get().HomeTeam)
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
                    }

                    PreviousOwner = m_Owner;
                    MatchState.OffensiveTeam = m_Owner.MyTeam;
                }
            }
        }

        static Model m_Model;
        static EffectParameter m_WorldMatrixParameter;
        static EffectParameter m_WorldShadowParameter;
        static Matrix m_ModelMatrix;
        static Effect m_Effect;
        static Effect m_ShadowEffect;
        public static TrailRibbon Trail;
        /// <summary>
        /// Loads the model and builds the radius scale on each call, but loads effects and looks up
        /// their mWorld parameters only on the first call; the Trail ribbon is replaced every time.
        /// </summary>
        public static void Init()
        {
            m_Model = ContentCacher.GetModel("ball");
            m_ModelMatrix = Matrix.CreateScale(Radius);
            if (m_Effect == null)
            {
                m_Effect = ContentCacher.GetEffect("Shaders/Ball");
                m_Effect.Parameters["Texture"].SetValue(ContentCacher.GetTexture("white"));
                EffectPool.RegisterCommonVariables(m_Effect);
                m_WorldMatrixParameter = m_Effect.Parameters["mWorld"];
                PRIRATIX.Debug.ErrorHandler.Assert(m_WorldMatrixParameter != null);

                m_ShadowEffect = ContentCacher.GetEffect("Shaders/BallShadow");
                EffectPool.RegisterCommonVariables(m_ShadowEffect);
                m_WorldShadowParameter = m_ShadowEffect.Parameters["mWorld"];
                PRIRATIX.Debug.ErrorHandler.Assert(m_WorldShadowParameter != null);
            }

            Trail = new TrailRibbon();
        }
        
        /// <summary>
        /// Straight-line X and Z extrapolation with a gravity-only Y, ignoring bounces, walls and
        /// players; for t = 1 with Velocity (4, 5, 0) from (0, 2, 0), the result is (4, 2 + 5 -
        /// 4.9, 0) = (4, 2.1, 0).
        /// </summary>
        public static Vector3 WhereLand(float time)
        {
            Vector3 ret = Position + time * Velocity;
            ret.Y = GetPredictedHeight(time);
            return ret;
        }

        /// <summary>
        /// Closed-form y = y0 + vy t - g t²/2, the same curve TargetGroundspeed solves for, so it
        /// matches flight only while the ball is untouched and above the floor.
        /// </summary>
        public static float GetPredictedHeight(float time)
        {
            return Position.Y + Velocity.Y * time - time * GRAVITY * time / 2.0f;
        }

        /// <summary>
        /// Aim point of the most recent pass, written only by PassTo.
        /// </summary>
        public static Vector3 TargetDest;
        
        /// <summary>
        /// Position is written into the translation of the cached scale matrix each frame; while
        /// the ball is loose, a second pass with the shadow effect draws the model again with the
        /// scale diagonal cut to 80%.
        /// </summary>
        public static void Draw()
        {
            m_ModelMatrix.Translation = Position;
            m_WorldMatrixParameter.SetValue(m_ModelMatrix);
            Graphics.DrawModel(m_Model, m_Effect);

            if (!HasOwner)
            {
                // shadow
                Matrix mSx = m_ModelMatrix;
                mSx.M11 *= 0.8f;
                mSx.M22 *= 0.8f;
                mSx.M33 *= 0.8f;
                m_WorldShadowParameter.SetValue(mSx);
                Graphics.DrawModel(m_Model, m_ShadowEffect);
            }
        }

        /// <summary>
        /// Blocks the shooter from re-taking the ball for 500 time units, then fires at a
        /// horizontal speed of 30 with no owner, or 25 plus 15 times the shooter's normalized shot
        /// power; a normalized power of 0.6 gives 34.
        /// </summary>
        public static void Shoot(Vector3 target)
        {
            float speed = 30;
            if (Owner != null)
            {
                Owner.CanGetBallTime = MainGame.GameTimeStamp + 500;
                speed = 25 + 15 * Owner.NormSkill(ClubPlayer.Skills.SHOT_POWER);
            }
            TargetGroundspeed(target, speed);
        }

        /// <summary>
        /// Aims 1.65 above the receiver, leading him by his velocity, and notifies all brains only
        /// after the ball is launched.
        /// </summary>
        public static void PassTo(Actor a)
        {
            if (Owner != null)
            {
                // keep this control with Owner... this is bad design.. I should eventually move this out of ball.cs
                Owner.CanGetBallTime = MainGame.GameTimeStamp + 500;
            }
            float dist = (Ball.Position - a.Position).Length();
            // Pass speed grows with distance through the normalization over the 8.5 to 16 range.
            // Worked lead: at distance 20 with passForce 20 the estimated flight is 1, so the aim
            // moves 0.75 along the receiver's velocity; quick short passes get no lead because of
            // the Max with 0.
            float passForce = 15 + 10 * PRIRATIXMath.NormalizeFloat(dist, 8.5f, 16);

            Vector3 target = a.Position + Vector3.Up * 1.65f + a.Velocity * (MathHelper.Max(0, dist / passForce - .25f));
            TargetDest = target;
            TargetGroundspeed(target, passForce);

            foreach (Actor A in ActorManager.AllActors)
            {
                A.Brain.State.OnPassBegin(a);
            }
        }

        /// <summary>
        /// Clearing Owner runs the setter, so brains see the ball go loose before it gets a random
        /// pop of up to 3 sideways each way and 0 to 3 upward.
        /// </summary>
        public static void KnockLoose()
        {
            if (Owner != null)
            {
                Owner.CanGetBallTime = MainGame.GameTimeStamp + 500;
            }
            Audio.Play(Audio.Sounds.Stick);
            Owner = null;
            OnChangeDirection();
            Velocity = new Vector3(PRIRATIXMath.RandomFloat(-3, 3), PRIRATIXMath.RandomFloat(0, 3.0f), PRIRATIXMath.RandomFloat(-3, 3));
        }

        /// <summary>
        /// Solves for the launch velocity reaching vTarget at the given horizontal speed: flight
        /// time is ground distance over speed, horizontal velocity covers the offset in that time,
        /// and the vertical part adds g t/2 to cancel gravity's drop. Example: a target 10 away at
        /// equal height with speed 20 gives t = 0.5 and vertical speed 9.8 * 0.5 / 2 = 2.45.
        /// </summary>
        public static void TargetGroundspeed(Vector3 vTarget, float fGroundspeed)
        {
            // Releasing the owner first keeps Update from pulling the ball back to the stick and
            // fires the setter's notifications.
            Owner = null;
            Vector3 vDiff = vTarget - Position;

            float groundDist = (float)Math.Sqrt(vDiff.X * vDiff.X + vDiff.Z * vDiff.Z);
            float time = groundDist / fGroundspeed;
            Vector3 vel = vDiff / time;
            vel.Y = vDiff.Y / time + GRAVITY * time / 2.0f;
            Velocity = vel;

            OnChangeDirection();
            Trail.TurnOn();
        }

        private static void OnChangeDirection()
        {
        }

        public static bool HasOwner
        {
            get
            {
                return Owner != null;
            }
        }

        /// <summary>
        /// Sweeps this frame's straight segment from Position against each actor, giving the ball
        /// to an eligible catcher or bouncing it off the body part hit, and stops after the first
        /// contact.
        /// </summary>
        static void CollideWithPlayers()
        {
            Vector3 p1 = Position;
            Vector3 p2 = Position + Velocity * MainGame.ElapsedTime;
            Vector3 normalizedLine = p2 - p1;
            float lineLength = normalizedLine.Length();
            normalizedLine = PRIRATIXMath.SafeNormalize(normalizedLine);

            float dist = 0;
            foreach (Actor A in ActorManager.AllActors)
            {
                // broad phase circle collision
                Vector3 source = A.Position + Vector3.Up * 1.25f;
                // The broad phase works in the ground plane around a point 1.25 above the actor:
                // actors beyond 3 are skipped, those within 1.5 go straight to the narrow phase,
                // and those in the ring between need the frame's ray to meet a radius-3.5 sphere
                // ahead of the ball within the step length.
                float distSq = PRIRATIXMath.LengthSq2D(source - Position);
                if (distSq > 3.0f * 3.0f)
                {
                    continue;
                }
                if (distSq < 1.5f * 1.5f)
                {
                    // inside already KICK!
                }
                else
                {
                    if (!PRIRATIXMath.SphereRayIntersect(source, 3.5f, p1, normalizedLine, ref dist))
                    {
                        continue;
                    }
                    if (dist < 0)
                    {
                        continue;
                    }
                    if (dist >= lineLength)
                    {
                        continue;
                    }
                }

                // narrow phase collision
                Collision C = A.Physics.CheckBallCollision(p1, p2);
                if (C != null)
                {
                    // A catch needs a ball slower than 30, an actor allowed to take it, contact on
                    // the stick, a foot or the head, and the actor catching or in a receive
                    // animation; the caught ball keeps its pre-step Position.
                    if (Velocity.LengthSquared() < 30.0f * 30.0f && A.CanGetBall())
                    {
                        if (C.primitive.Bone == ActorPhysics.Bones.STICK ||
                            C.primitive.Bone == ActorPhysics.Bones.R_FOOT ||
                            C.primitive.Bone == ActorPhysics.Bones.L_FOOT ||
                            C.primitive.Bone == ActorPhysics.Bones.HEAD)
                        {
                            if (A.CNS.IsCatching || A.AnimationPlayer.CurrentAnimationInstance.BallReceive)
                            {
                                A.CNS.DelayHandSwitch(50);
                                Owner = A;
                                return;
                            }
                        }
                    }

                    // Any other hit moves the ball to the contact point. Goalies deflect along
                    // their facing direction, count a save only for shots faster than 15, and
                    // reset the shot clock on every touch.
                    Position = C.hitPoint;
                    if (A.IsGoalie)
                    {
                        C.normal = A.Matrix.Forward;
                        if (Velocity.LengthSquared() > 15 * 15)
                        {
                            A.MyTeam.Saves++;
                            Audio.PlayScheduled(Audio.Sounds.GoalieSave, 1000);
                            if (A.MyTeam == GamePlay.Get().HomeTeam)
                            {
                                Audio.Play(Audio.Sounds.HomeSave);
                            }
                            else
                            {
                                Audio.Play(Audio.Sounds.VisitorSave);
                            }
                        }
                        MatchState.ResetShotClock();
                    }

                    // Mirror reflection about the contact normal, then 85% of the speed is lost; a
                    // ball left slower than about 0.32 (squared speed under 0.1) is handed to the
                    // actor.
                    Velocity -= 2 * Vector3.Dot(Velocity, C.normal) * C.normal;
                    Velocity *= 0.15f;
                    C.primitive.Colliding = true;
                    float sq = Velocity.LengthSquared();
                    if (sq < .1f && A.CanGetBall())
                    {
                        Owner = A;
                        return;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Normal of the last goal boundary test that failed, written by IsInGoal and UpSideOfPlane
        /// and read by the goal-physics bounce in Update.
        /// </summary>
        static Vector3 failGoalNormal;
        /// <summary>
        /// True when pos is on or in front of the plane along its normal; on failure that normal is
        /// recorded as the bounce direction.
        /// </summary>
        static bool UpSideOfPlane(Vector3 pos, Vector3 pointOnPlane, Vector3 planeNormal)
        {
            Vector3 diff = pos - pointOnPlane;
            float dot = Vector3.Dot(diff, planeNormal);
            if (dot < 0)
            {
                // can't be in the back of the goal!
                failGoalNormal = planeNormal;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Tests whether pos lies inside the goal volume at either end: within the half width,
        /// under the crossbar, between the goal line and 1.4 behind it, and inside three slanted
        /// planes for the sides and roof. Each rejection records a normal pointing back into the
        /// volume.
        /// </summary>
        static bool IsInGoal(Vector3 pos)
        {
            float thickness = 1.4f;
            float outsize = 3.5f;
            // if you are in the X
            if (Math.Abs(pos.X) > Field.HALF_GOAL_WIDTH)
            {
                failGoalNormal = new Vector3(-Math.Sign(pos.X), 0, 0);
                return false;
            }
            // if you are above the goal
            if (pos.Y > Field.GOAL_HEIGHT)
            {
                failGoalNormal = new Vector3(0, -1, 0);
                return false;
            }
            if (pos.Z < 0)
            {
                if (pos.Z > Field.NEG_GOAL_Z)
                {
                    failGoalNormal = new Vector3(0, 0, -1);
                    return false;
                }
                if (pos.Z < Field.NEG_GOAL_Z - thickness)
                {
                    failGoalNormal = new Vector3(0, 0, 1);
                    return false;
                }

                // PER quad check
                if (!UpSideOfPlane(pos, new Vector3(-Field.HALF_GOAL_WIDTH, 0, Field.NEG_GOAL_Z), new Vector3(outsize, 0, 1)))
                    return false;
                // With these normals each side comes in by depth/3.5, 0.4 at the full 1.4 depth,
                // and the roof plane lowers the ceiling by depth/1.3, about 1.08 at the back.
                if (!UpSideOfPlane(pos, new Vector3(Field.HALF_GOAL_WIDTH, 0, Field.NEG_GOAL_Z), new Vector3(-outsize, 0, 1)))
                    return false;
                if (!UpSideOfPlane(pos, new Vector3(0, Field.GOAL_HEIGHT, Field.NEG_GOAL_Z), new Vector3(0, -1.3f, 1)))
                    return false;
            }
            else
            {
                // The positive end mirrors the negative one with Z signs flipped, so its goal runs
                // from POS_GOAL_Z to 1.4 beyond.
                if (pos.Z < Field.POS_GOAL_Z)
                {
                    failGoalNormal = new Vector3(0, 0, 1);
                    return false;
                }
                if (pos.Z > Field.POS_GOAL_Z + thickness)
                {
                    failGoalNormal = new Vector3(0, 0, -1);
                    return false;
                }

                // PER quad check
                if (!UpSideOfPlane(pos, new Vector3(-Field.HALF_GOAL_WIDTH, 0, Field.POS_GOAL_Z), new Vector3(outsize, 0, -1)))
                    return false;
                if (!UpSideOfPlane(pos, new Vector3(Field.HALF_GOAL_WIDTH, 0, Field.POS_GOAL_Z), new Vector3(-outsize, 0, -1)))
                    return false;
                if (!UpSideOfPlane(pos, new Vector3(0, Field.GOAL_HEIGHT, Field.POS_GOAL_Z), new Vector3(0, -1.3f, -1)))
                    return false;
            }
            return true;
        }

        public static void Update()
        {
            if (Owner != null)
            {
                Vector3 previous = Position;
                // Blends between the previous spot and the stick with weight BallInterp, which
                // decays 10% a frame: a fresh catch with weight 1 stays put for one frame, then
                // closes 10% of the gap, and after about 23 frames the old spot carries under 10%.
                Position = Owner.StickPosition * (1 - Owner.BallInterp) + previous * Owner.BallInterp;
                Owner.BallInterp *= 0.9f;
                // Velocity is rebuilt from the frame's displacement so the trail and WhereLand
                // follow the carried ball.
                Velocity = (Position - previous) / MainGame.ElapsedTime;
                Trail.TurnOff();
            }
            else
            {
                // prevcollide keeps the start-of-step position for the goal-line and net tests and
                // as the fallback spot when a step enters the net or leaves the goal.
                Vector3 prevcollide = Position;
                // Collision runs before integration, so a catch leaves the ball where it was, and
                // a bounce's new velocity is the one integrated this frame.
                CollideWithPlayers();

                Position += Velocity * MainGame.ElapsedTime;

                // Floor contact clamps to the radius and, only while falling, reverses vertical
                // speed keeping 60% and trims horizontal speed by 20%; gravity is skipped that
                // frame. Brains hear a bounce on every frame the ball touches the floor, including
                // while rolling.
                if (Position.Y - Radius < 0)
                {
                    Position.Y = Radius;
                    if (Velocity.Y < 0)
                    {
                        Velocity.Y = Velocity.Y * -0.6f;
                        Velocity.X *= 0.8f;
                        Velocity.Z *= 0.8f;
                    }
                    foreach (Actor A in ActorManager.AllActors)
                    {
                        A.Brain.State.OnBallBounce();
                    }
                }
                else
                {
                    Velocity.Y -= GRAVITY * MainGame.ElapsedTime;
                }

                // goal physics
                if (!GoalPhysics)
                {
                    if (prevcollide.Z > Field.NEG_GOAL_Z && Position.Z < Field.NEG_GOAL_Z ||
                        prevcollide.Z < Field.POS_GOAL_Z && Position.Z > Field.POS_GOAL_Z)
                    {
                        Vector3 dx = Position - prevcollide;
                        if (Math.Abs(dx.Z) > 0)
                        {
                            float targetZ = prevcollide.Z < 0 ? Field.NEG_GOAL_Z : Field.POS_GOAL_Z;
                            PRIRATIXMath.SafeNormalize(dx);
                            float param = (targetZ - prevcollide.Z) / dx.Z;
                            Vector3 goal = prevcollide + dx * param;
                            if (Math.Abs(goal.X) < Field.HALF_GOAL_WIDTH && goal.Y < Field.GOAL_HEIGHT)
                            {
                                GoalPhysics = true;
                                Position = goal;
                                GamePlay.Get().OnGoal();
                            }
                        }
                    }
                }

                if (!GoalPhysics)
                {
                    // Before a goal, a step that newly enters the goal volume hits the net: the
                    // ball returns to its previous spot and reverses at half speed, with a 0.1
                    // nudge in X and in Z with the sign of Position.Z when horizontal speed would
                    // vanish.
                    if (IsInGoal(Position) && !IsInGoal(prevcollide))
                    {
                        Position = prevcollide;
                        if (Velocity.LengthSquared() > 10 * 10)
                        {
                            Audio.Play(Audio.Sounds.BallHitNet);
                        }
                        Velocity *= -0.5f;
                        if (Math.Abs(Velocity.X) < 0.1f && Math.Abs(Velocity.Z) < 0.1f)
                        {
                            Velocity.X = 0.1f;
                            Velocity.Z = Math.Sign(Position.Z) * 0.1f;
                        }
                    }
                }
                // After a goal the ball is held inside: a step that leaves the volume is undone,
                // and the velocity part along the failing normal is scaled by -0.4 (1 minus 1.4),
                // a damped bounce back in.
                if (GoalPhysics && !IsInGoal(Position))
                {
                    Position = prevcollide;
                    Velocity -= 1.4f * Vector3.Dot(PRIRATIXMath.SafeNormalize(failGoalNormal), Velocity)
                        * PRIRATIXMath.SafeNormalize(failGoalNormal);
                }

                // Side and end walls act only on a ball moving outward; they clamp it inside by
                // its radius, reverse the normal speed keeping 36%, and cut the tangential speed
                // to 36% as well.
                if (Position.X - Radius < Field.MIN_X && Velocity.X < 0)
                {
                    Position.X = Field.MIN_X + Radius;
                    Velocity.X *= -0.36f;
                    Velocity.Z *= 0.36f;
                    foreach (Actor A in ActorManager.AllActors)
                    {
                        A.Brain.State.OnBallBounce();
                    }
                }
                if (Position.X + Radius > Field.MAX_X && Velocity.X > 0)
                {
                    Position.X = Field.MAX_X - Radius;
                    Velocity.X *= -0.36f;
                    Velocity.Z *= 0.36f;
                    foreach (Actor A in ActorManager.AllActors)
                    {
                        A.Brain.State.OnBallBounce();
                    }
                }
                if (Position.Z - Radius < Field.MIN_Z && Velocity.Z < 0)
                {
                    Position.Z = Field.MIN_Z + Radius;
                    Velocity.Z *= -0.36f;
                    Velocity.X *= 0.36f;
                    foreach (Actor A in ActorManager.AllActors)
                    {
                        A.Brain.State.OnBallBounce();
                    }
                }
                if (Position.Z + Radius > Field.MAX_Z && Velocity.Z > 0)
                {
                    Position.Z = Field.MAX_Z - Radius;
                    Velocity.Z *= -0.36f;
                    Velocity.X *= 0.36f;
                    foreach (Actor A in ActorManager.AllActors)
                    {
                        A.Brain.State.OnBallBounce();
                    }
                }

                Vector3 smallBound = new Vector3(Field.MAX_X, 0, Field.MAX_Z);

                // Rounded corners: when both |X| and |Z| pass the corner square, the ball is kept
                // within a circle of CORNER_RADIUS minus four ball radii around the corner centre,
                // set 0.02 inside it, and mirrored about the inward normal with no speed loss.
                if (Math.Abs(Position.X) > smallBound.X - Field.CORNER_RADIUS && Math.Abs(Position.Z) > smallBound.Z - Field.CORNER_RADIUS)
                {
                    Vector3 cornercenter = new Vector3((smallBound.X - Field.CORNER_RADIUS) * Math.Sign(Position.X), 0, (smallBound.Z - Field.CORNER_RADIUS) * Math.Sign(Position.Z));
                    Vector3 off = Position - cornercenter;
                    float max = Field.CORNER_RADIUS - Radius * 4.0f;
                    if (off.LengthSquared() > max * max)
                    {
                        off = PRIRATIXMath.SafeNormalize(off);
                        off *= (max - 0.02f);
                        Position = cornercenter + off;

                        Vector3 wallnormal = PRIRATIXMath.SafeNormalize(-off);
                        Velocity -= 2 * Vector3.Dot(wallnormal, Velocity) * wallnormal;
                        foreach (Actor A in ActorManager.AllActors)
                        {
                            A.Brain.State.OnBallBounce();
                        }
                    }
                }
            }

            // trail
            Vector3 side = Vector3.Cross(PRIRATIXMath.SafeNormalize(Velocity), GamePlay.MainCamera.Forward);
            // The ribbon is 0.12 wide, its edges offset along the cross product of the flight
            // direction and camera forward so it faces the camera; it is fed every frame,
            // including while the ball is held.
            Trail.Add(Position + side * 0.06f, Position - side * 0.06f);
            Trail.Update();
        }
    }
}
