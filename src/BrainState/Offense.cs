/*
 * Drives an AI player while its team is attacking, choosing on each Update between handling the
 * ball, chasing a pass or loose ball, walking off for a line change, or taking a role-based spot
 * in a 2-1-2 formation. The callbacks OnPassBegin, OnBallBounce and OnNewBallOwner set the
 * ChasePass, ChaseBall and m_IsLooseBall flags that Update reads. OnNewBallOwner switches the
 * brain to Defense2 when an opponent gains the ball. Zones from the base State are team-relative
 * and are mirrored through MyTeam.Direction before being compared with world positions.
 * FindOpenSpot caches its pick so positioning doesn't re-choose a spot every frame.
 */
using System;
using Microsoft.Xna.Framework;

namespace PRIRATIX.BrainState
{
    public class Offense : State
    {
        /// <summary>
        /// True while this player is the target of a pass in flight; Update then runs to
        /// Ball.TargetDest until someone owns the ball.
        /// </summary>
        public bool ChasePass;
        /// <summary>
        /// True while this player should run straight at the ball; cleared by Update as soon as the
        /// ball has an owner.
        /// </summary>
        bool ChaseBall;

        float m_BallTimer = 0.0f;
        /// <summary>
        /// Game timestamp after which the cached open spot is discarded; FindOpenSpot sets it 1000
        /// to 4000 past the current stamp.
        /// </summary>
        float m_LastOpenSpotExpireTime = 0.0f;
        /// <summary>
        /// Last spot chosen by FindOpenSpot, returned unchanged while the cache is still valid.
        /// </summary>
        Vector3 m_CurrentDestination = new Vector3();
        Vector3 m_LastCenterSpot = new Vector3();   // The center of the last open spot search.

        public override void Reset()
        {
            base.Reset();
            ChasePass = false;
            ChaseBall = false;
        }

        /// <summary>
        /// Set when the ball bounces free without this player chasing a pass; it makes wingers use
        /// a special midpoint in Formation212 and is cleared once the ball has an owner.
        /// </summary>
        bool m_IsLooseBall = false;

        public override void OnPassBegin(Actor passTarget)
        {
            // Passes to other teammates leave ChasePass untouched.
            if (passTarget == Client)
            {
                ChasePass = true;
            }
        }

        public override void OnBallBounce()
        {
            // A bounce during a pass chase turns it into a ball chase, since the pass can no
            // longer be met at its planned destination.
            if (ChasePass == true)
            {
                ChaseBall = true;
            }
            ChasePass = false;
            if (ChaseBall == true)
            {
                return;
            }

            m_IsLooseBall = true;

            // Squared distance is compared against 3 * 3, so within 3 units this player always
            // goes for the ball.
            float bdist = PRIRATIXMath.LengthSq2D(Ball.Position - Position);
            if (bdist < (3 * 3))
            {
                ChaseBall = true;
                return;
            }

            // First, now loop through and compare distances; if we are closer
            // to the ball than any of our teammates, wade in for the ball.
            foreach (Actor actor in Brain.Teammates)
            {
                if (actor.IsGoalie == true)
                {
                    continue;   // Don't consider the goalie as good reserves
                }
                // Only a strictly closer non-goalie teammate stops the chase; a tie still sends
                // this player in.
                if (PRIRATIXMath.LengthSq2D(actor.Position - Ball.Position) < bdist)
                {
                    return;
                }
            }

            ChaseBall = true;
        }

        /// <summary>
        /// Precedence on each call is ball handling, then pass chase, then ball chase, then line
        /// change, then formation; each earlier branch returns while it applies.
        /// </summary>
        public override void Update()
        {
            // Zone data from the base State is built lazily on the first Update that finds
            // OTHER_SIDE unset.
            if (OTHER_SIDE == null)
            {
                InitAreas();
            }

            if (Client.HasBall == true)
            {
                // The NeedLineChange check keeps a carrier that is already flagged for a change
                // from requesting another.
                if (Client.Energy < 0.5f && Client.NeedLineChange == false)
                {
                    // Request a line change.
                    MyTeam.SwitchLines(1);
                }

                ChasePass = false;
                UpdateBallHandling();
                return;
            }

            // The loose-ball phase ends as soon as anyone owns the ball.
            if (m_IsLooseBall && Ball.Owner != null)
            {
                m_IsLooseBall = false;
            }

            if (ChasePass == true)
            {
                if (Ball.HasOwner == false)
                {
                    // We stop going after the pass when the distance to destination is low, and start updating
                    // our look direction for the benefit of the client.
                    float distanceToDestination = Brain.MoveTo(Ball.TargetDest);
                    // Within 3 units of the landing spot the player starts facing the ball, ready
                    // to receive it.
                    if (distanceToDestination < 3)
                    {
                        CNS.DesiredFacingDirection = Ball.Position - Position;
                    }
                    return;
                }
                else
                {
                    // The pass was caught by someone, so the flag drops and the later branches run
                    // in this same call.
                    ChasePass = false;
                }
            }

            if (ChaseBall == true)
            {
                if (Ball.HasOwner == false)
                {
                    Brain.MoveTo(Ball.Position);
                    return;
                }
                else
                {
                    ChaseBall = false;
                }
            }

            if (Client.NeedLineChange == true)
            {
                // Move towards change area...
                float dist = Brain.MoveTo(MyTeam.LineChangeSpot);
                // PerformLineChange swaps in the waiting ClubPlayer only once within 0.5 units of
                // the change spot; from 15 units out the door is opened.
                if (dist < 0.5f)
                {
                    Client.PerformLineChange();
                }
                if (dist < 15f)
                {
                    // Kick open the door!
                    Scene.HideDoor(MyTeam.Direction);
                }
            }
            else
            {
                Formation212();
            }
        }



        public void UpdateBallHandling()
        {
            // Runs before the checks below that read Brain.HasFreeLaneToGoal.
            Brain.CheckForFreeLaneToGoal();

            if (Client.HasBall == false)
            {
                // Losing the ball mid-update hands control to the AI state instead of continuing
                // with carrier logic.
                Brain.SetState(typeof(AI));
                return;
            }

            if (CNS.IsFreeToMove() == false)
            {
                return;
            }

            // Self-pass occurs when you don't press anything... so if nothing
            // was pressed then don't do it...
            if (CNS.IsPassing == true)
            {
                return;
            }

            // We can't hit the goal again immediately...
            bool cantreshoot = false;
            // Within 2000 timestamp units of gaining the ball, both aimed shots and passes are
            // held back.
            if (Client.GotBallTimeStamp + 2000 > MainGame.GameTimeStamp)
            {
                cantreshoot = true;
            }
            if (Client.IsEasyAI == true && Client.GotBallTimeStamp + 1500 > MainGame.GameTimeStamp)
            {
                cantreshoot = true;
            }

            // When the ball is outside the middle-lane front zone, the first non-goalie teammate
            // found in the middle-lane deep zone gets the pass, but only if they are more than 7
            // units away (squared 49).
            if (BallIn(State.MIDDLE_LANE, State.FRONT) == false && cantreshoot == false)
            {
                // Look for a player that matches us...
                Actor target = TeammateIn(State.MIDDLE_LANE, State.DEEP);
                if (target != null)
                {
                    if ((target.Position - Position).LengthSquared() > 7 * 7)
                    {
                        // D'oh.. be more selective.....
                        CNS.PassTarget = target;
                        CNS.OnPassPressed();
                        return;
                    }
                }
            }

            
            bool dowildshot = false;
            
            // A nearly expired shot clock forces a shot even when cantreshoot is set, since the
            // wild-shot branch below does not check it.
            if (MatchState.ShotClock < 2)
            {
                dowildshot = true;
            }

            Vector3 shotTarget;
            if (cantreshoot == false &&
                CheckForShot(out shotTarget) == true)
            {
                CNS.ShotTarget = shotTarget;
                CNS.OnShotPressed();
                return;
            }

            // Otherwise, we should attempt to shoot it wildly towards the goal.
            if (dowildshot == true)
            {
                // Random aim offsets in [-1, 1] on both axes are handed to PickShotTarget.
                Brain.PickShotTarget(new Vector2(PRIRATIXMath.RandomFloat(-1, 1), PRIRATIXMath.RandomFloat(-1, 1)), true);
                CNS.OnShotPressed();
                return;
            }

            // Move towards the goal, but in a way that we favor players
            // that aren't too close to us.
            Vector3 shyWander = (Client.OtherTeam.GoalPosition - Position);
            shyWander = PRIRATIXMath.SafeNormalize(shyWander);

            // If we are crowded by opponents and have no free lane to the goal,
            // we better find a new path.
            bool keeperOverload = false;

            foreach (Actor other in Client.OtherTeam.Players)
            {
                Vector3 diff = Position - other.Position;
                float diffsq = diff.LengthSquared();
                float strength = 0.5f;
                // Opponents more than 4 units away are ignored; within 3 units the push is 0.5,
                // and between 3 and 4 it is (16 - d²) / 7, e.g. 3.5 units gives (16 - 12.25) / 7 ≈
                // 0.54.
                if (diffsq > 16.0f) // 4 squared.
                {
                    continue;
                }
                if (diffsq > 9.0f)  // 3 squared.
                {
                    strength = (16 - diffsq) / 7;
                }
                diff = PRIRATIXMath.SafeNormalize(diff);
                shyWander += (diff * strength);

                // diff.Z * Direction is negative when the opponent is further along the team's
                // Direction than this player, and then the push is added twice.
                if (diff.Z * Client.MyTeam.Direction < 0)
                {
                    // Trying to avoid opponents that are closer to their goal... give it a second "oomph"
                    shyWander += (diff * strength);
                }
                
                // Any opponent within 4 units while there is no free lane marks the carrier as
                // crowded, which later allows the safety pass.
                if (Client.Brain.HasFreeLaneToGoal == false)
                {
                    keeperOverload = true;
                }
            }

            // shyWander is not renormalized after the pushes, so the move target can be more or
            // less than 3 units away.
            Brain.MoveTo(Position + (shyWander * 3));

            // Evaluate myself against my teammates and decide who i'm going to pass to
            // based on how open they are vs myself.
            float MIN_PASS_RISK_CAR = 0.30f;    // Open - Lower is better... 
            float GOAL_PASS_RISK_CAR = 20f;   // Covered

            // This is the safety net if we go into defensive overload mode.
            float allowAnyPasses = 0.3f;

            // Starting at 20 means any teammate with a pass risk under 20 becomes the safety pass
            // candidate.
            float bestPassRisk = GOAL_PASS_RISK_CAR;
            float passRisk;
            float passOptionPosRatio;
            // A teammate must beat the carrier's own position score, plus 0.2 when the carrier has
            // a free lane, to be chosen as the best pass.
            float bestOptionPosRatio = Brain.EvaluateCurrentPosition() + (Brain.HasFreeLaneToGoal == true ? 0.20f : 0f);
            Actor bestOption = null;
            Actor safetyPass = null;


            if (CNS.IsPassing == false)
            {
                foreach (Actor option in Client.MyTeam.Players)
                {
                    if (option.IsGoalie == true)
                    {
                        continue;
                    }
                    if (option == Client)
                    {
                        continue;
                    }

                    passRisk = Brain.EvaluatePassRisk(option.Position, option);

                    passOptionPosRatio = option.Brain.EvaluateCurrentPosition();

                    if (passRisk < bestPassRisk)
                    {
                        bestPassRisk = passRisk;
                        safetyPass = option;
                    }

                    // Both tests must hold: for example, a risk of 0.25 with a score of 0.6
                    // against a baseline of 0.5 qualifies, while a risk of 0.35 never does.
                    if (passRisk < MIN_PASS_RISK_CAR && passOptionPosRatio > bestOptionPosRatio)
                    {
                        bestOptionPosRatio = passOptionPosRatio;
                        bestOption = option;
                    }
                }
                if (bestOption != null && cantreshoot == false)
                {
                    CNS.PassTarget = bestOption;
                    CNS.OnPassPressed();
                    return;
                }

                // With no better-placed receiver, a crowded carrier still passes to the
                // lowest-risk teammate, as long as that risk is under 0.3.
                if (keeperOverload == true && cantreshoot == false &&
                    bestPassRisk < allowAnyPasses)
                {
                    // Pass to any option (except the goalkeeper)... basically to a defenseman.
                    CNS.PassTarget = safetyPass;
                    CNS.OnPassPressed();
                }
            }
        }

        /// <summary>
        /// Returns the first non-goalie teammate other than this player in MyTeam.Players order
        /// whose position lies inside the inclusive box; X is compared as-is while Z is mirrored by
        /// Direction.
        /// </summary>
        private Actor TeammateIn(float minX, float maxX, float minZ, float maxZ)
        {
            float x, z;

            foreach (Actor teammate in Client.MyTeam.Players)
            {
                if (teammate.IsGoalie == true)
                {
                    continue;
                }
                if (teammate == Client)
                {
                    continue;
                }

                x = teammate.Position.X;
                z = teammate.Position.Z * Client.MyTeam.Direction;

                if (minX > x) { continue; }
                if (maxX < x) { continue; }
                if (minZ > z) { continue; }
                if (maxZ < z) { continue; }

                return teammate;
            }

            return null;
        }

        private Actor TeammateIn(Side side, Depth depth)
        {
            return TeammateIn(side.min, side.max, depth.min, depth.max);
        }

        /// <summary>
        /// Scores a 3x3 grid of points spaced radius apart around (x, z), with each point clamped
        /// to ±11.5 in X and ±28 in Z. Each opponent adds its squared distance to a point, capped
        /// at 16 (4 units), and the highest total wins.
        /// </summary>
        public Vector3 FindOpenSpot(float x, float z, float radius)
        {
            Vector3 startPosition = new Vector3(x, 0, z);
            // A zero radius returns the centre directly and leaves the cache untouched.
            if (radius == 0)
            {
                return startPosition;
            }

            float bestTotal = 0f;
            float thisTotal = 0f;
            Vector3 ret = startPosition;

            // Reuses the previous pick while the new centre is within 2 units of the last one and
            // the expiry time has not passed.
            if ((startPosition-m_LastCenterSpot).LengthSquared() <= (2 * 2) && m_LastOpenSpotExpireTime > MainGame.GameTimeStamp)
            {
                return m_CurrentDestination;
            }
            m_LastCenterSpot = startPosition;
            m_LastOpenSpotExpireTime = MainGame.GameTimeStamp + (1000 * PRIRATIXMath.RandomFloat(1f, 4f));

            for (float ix = -radius; ix <= radius; ix += radius)
            {
                for (float iz = -radius; iz <= radius; iz += radius)
                {
                    thisTotal = 0;

                    Vector3 current = startPosition;
                    current += Vector3.UnitX * ix;
                    current += Vector3.UnitZ * iz;

                    if (current.X > 11.5f)
                    {
                        current.X = 11.5f;
                    }
                    if (current.X < -11.5f)
                    {
                        current.X = -11.5f;
                    }

                    if (current.Z > 28f)
                    {
                        current.Z = 28f;
                    }
                    if (current.Z < -28f)
                    {
                        current.Z = -28f;
                    }

                    foreach (Actor opponent in Client.OtherTeam.Players)
                    {
                        thisTotal += Math.Min(16, (opponent.Position - current).LengthSquared());
                    }

                    // Up to 0.5 of random jitter breaks ties, so players in the same situation
                    // don't all pick the same point.
                    thisTotal += PRIRATIXMath.RandomFloat(0f, 0.5f);

                    if (thisTotal > bestTotal)
                    {
                        bestTotal = thisTotal;
                        ret = current;
                    }
                }
            }

            m_CurrentDestination = ret;

            return ret;
        }

        private void MoveTo(Side side, Depth depth, float radius)
        {
            // Team-relative zone middles are multiplied by Direction to get world coordinates
            // before the open-spot search.
            Brain.MoveTo(FindOpenSpot(side.middle * Client.MyTeam.Direction, depth.middle * Client.MyTeam.Direction, radius));
        }

        private void MoveTo(Side side, Depth depth)
        {
            Brain.MoveTo(FindOpenSpot(side.middle * Client.MyTeam.Direction, depth.middle*Client.MyTeam.Direction, 2f));
        }

        private void MoveTo(Side side, float relativeZ)
        {
            // relativeZ is measured along the team's Direction, so it is flipped into world Z
            // here; side.middle is flipped below the same way.
            relativeZ *= Client.MyTeam.Direction;

            Brain.MoveTo(FindOpenSpot(side.middle * Client.MyTeam.Direction, relativeZ, 2f));
        }

        private bool BallIn(Side side, Depth depth)
        {
            // Both ball coordinates are mirrored by Direction, and every bound is inclusive.
            float x = Ball.Position.X * Client.MyTeam.Direction;
            float z = Ball.Position.Z * Client.MyTeam.Direction;

            if (side.min > x)
            {
                return false;
            }

            if (side.max < x)
            {
                return false;
            }

            if (depth.min > z)
            {
                return false;
            }

            if (depth.max < z)
            {
                return false;
            }

            return true;
        }

        private void Formation212()
        {
            float bx = Ball.Position.X;
            // bx stays in world X, while bz is team-relative depth; players whose role matches
            // none of the branches below do nothing here.
            float bz = Ball.Position.Z * Client.MyTeam.Direction;

            if (Client.Role == ActorRole.WingL || Client.Role == ActorRole.WingR)//Wing positions.
            {
                // When a goalie owns the ball, wingers drop back on their own side.
                if (Ball.Owner != null && Ball.Owner.IsGoalie == true)
                {
                    MoveTo(MY_SIDE, BACK);
                    return;
                }

                if (BallIn(OTHER_WING, DEEP))//Ball in opponent's zone.  Move to middle to be ready for back center defensive passes.
                {
                    MoveTo(State.MIDDLE_LANE, 10f);
                    return;
                }

                if (BallIn(OTHER_WING, ANY_DEPTH))//Ball in opponent's zone.  Move to middle to be ready for back center defensive passes.
                {
                    MoveTo(State.MIDDLE_LANE, bz - 5f);
                    return;
                }

                if (BallIn(MY_WING, DEEP))//Ball in our zone.  Move out to the corner for defensive play.
                {
                    MoveTo(MY_WING, 10f);
                    return;
                }

                if (m_IsLooseBall == true)
                {
                    // In team-relative terms the target's X is halfway between the own-side middle
                    // and the ball, and its Z is the lesser of bz + 5 and 10; for example, bz = 2
                    // gives Z = 7, which becomes 7 * Direction in world space.
                    Vector3 point = new Vector3(MY_SIDE.middle * Client.MyTeam.Direction, 0.0f, 10f);
                    point.X = 0.5f * (point.X + bx);
                    point.Z = MathHelper.Min(bz + 5f, point.Z);
                    point.Z = point.Z * Client.MyTeam.Direction;
                    Brain.MoveTo(point);
                    return;
                }



                if (BallIn(ANY_SIDE, DEEP))
                {
                    MoveTo(MY_SIDE, 10f);
                    return;
                }

                // Stays 5 units behind the ball in team-relative depth.
                MoveTo(MY_SIDE, bz - 5f);   //Next to the defender in a pass-friendly spot.
                return;
            }

            if (Client.Role == ActorRole.DefenderL || Client.Role == ActorRole.DefenderR)//Defenders
            {
                {
                    if (BallIn(MIDDLE_LANE, DEEP))
                    {
                        // Stands 3 units from the opponent goal along the other team's Direction
                        // and 7 units to the side matching the player's current X sign; an X of
                        // exactly 0 picks +7.
                        Brain.MoveTo(Client.OtherTeam.GoalPosition + (Vector3.UnitZ * (Client.OtherTeam.Direction * 3f)) + (Vector3.UnitX * (Position.X < 0 ? -7f : 7f)));
                        return;
                    }

                    if (BallIn(MY_SIDE, FRONT))
                    {
                        MoveTo(MY_WING, DEEP);
                        return;
                    }

                    if (BallIn(OTHER_SIDE, FRONT))
                    {
                        MoveTo(State.MIDDLE_LANE, DEEP);
                        return;
                    }

                    if (BallIn(ANY_SIDE, FRONT))
                    {
                        MoveTo(MY_WING, DEEP);
                        return;
                    }
                    MoveTo(MY_WING, FRONT);

                    return;
                }
            }

            if (Client.Role == ActorRole.Center)//Center
            {
                {
                    // The centre holds 20 units up the middle lane whenever the ball is deep on
                    // either wing.
                    if (BallIn(RIGHT_WING, DEEP) || BallIn(LEFT_WING, DEEP))
                    {
                        MoveTo(MIDDLE_LANE, 20f);
                        return;
                    }

                    if (BallIn(ANY_SIDE, FRONT))
                    {
                        MoveTo(MIDDLE_LANE, FRONT);
                        return;
                    }
                    MoveTo(MIDDLE_LANE, MIDFIELD);

                    return;
                }
            }
        }

        public override void OnNewBallOwner(Actor newOwner)
        {
            // If the other team gets the ball, punch out and go back on defense.
            if (newOwner != null && newOwner.MyTeam != MyTeam)
            {
                // A null new owner, such as a freed ball, leaves this state active.
                Brain.SetState(typeof(Defense2));
            }

            // When the ball's team declares a new owner, we may need to reset our pursuit timer.
            // Simulate a human's 0.7 - 3s reaction time.
            m_BallTimer = PRIRATIXMath.RandomFloat(0.7f, 3f);
        }
    }
}
