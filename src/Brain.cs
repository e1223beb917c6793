/*
 * Drives one computer-controlled actor through a single current state object, taken by type from a
 * small per-brain cache. Each Update does one of three things: it freezes the actor when controls
 * are blocked, handles faceoff buttons for a pad-controlled state, or runs the state and then
 * chooses which hand carries the ball. Helpers score field positions and pass risk, turn a stick
 * direction into a shot target on the opposing goal, steer toward a point, and test for an open
 * lane to goal, leaving that result in public fields. Init builds the teammate list from
 * ActorManager.AllActors, so it depends on the actors of the match already being present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    /// <summary>
    /// the brain for the actors controlled by the computer
    /// </summary>
    public class Brain
    {
        public const float MIN_HEADER_HEIGHT = 1.2f;

        #region Private Variables
        private Actor m_Client;
        /// <summary>
        /// Current state; it is assigned only through SetStateSpecific, which also points the state
        /// back at this brain.
        /// </summary>
        private BrainState.State m_State;
        /// <summary>
        /// Holds at most one instance per exact state type, filled in order from slot 0, so the
        /// first null slot marks the end of the used part.
        /// </summary>
        private BrainState.State[] m_CachedBrainStates = new BrainState.State[18];
        #endregion
        #region Properties

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public BrainState.State State
        {
            get { return m_State; }
        }

        /// <summary>
        /// Gets or sets the client.
        /// </summary>
        /// <value>The client.</value>
        public Actor Client
        {
            get { return m_Client; }
            set { m_Client = value; }
        }

        #endregion
        #region Public Particular BrainState Variables

        /// <summary>
        /// Filled by Init with every other actor on the client's team; Init appends without
        /// clearing.
        /// </summary>
        public List<Actor> Teammates = new List<Actor>();
        /// <summary>
        /// Written by CheckForFreeLaneToGoal, whose previous HasFreeLaneToGoal value also picks the
        /// cone it tests with next time.
        /// </summary>
        public bool HasFreeLaneToGoal;
        public bool HasBreakAway;
        public int NumDefenders;
        public Actor FreeLaneBlockedBy;

        #endregion
        #region Class Methods

        /// <summary>
        /// Initializes a new instance of the Brain class.
        /// </summary>
        /// <param name="client">The client.</param>
        public Brain(Actor client)
        {
            m_Client = client;
        }

        /// <summary>
        /// Gets the Brain ready for play. Called when a new match is begun
        /// </summary>
        public void Init()
        {
            // Goes through SetState, so the Dummy instance is cached and Reset like any other
            // state.
            SetState(typeof(BrainState.Dummy));

            foreach (Actor a in ActorManager.AllActors)
            {
                // Skipping the client keeps it out of its own Teammates list.
                if (a == m_Client) continue;

                if (a.MyTeam == m_Client.MyTeam)
                {
                    Teammates.Add(a);
                }
            }
        }

        /// <summary>
        /// Evaluates the offensive value of the player's current position
        /// </summary>
        /// <returns>The evaluation</returns>
        public float EvaluateCurrentPosition()
        {
            return EvaluatePosition(Client.Position);
        }

        /// <summary>
        /// Evaluates a position by offensive value
        /// </summary>
        /// <param name="pos">The position to evaluate</param>
        /// <returns>The evaluation</returns>
        public float EvaluatePosition(Vector3 pos)
        {
            var eval = 0f;
            float x = pos.X;
            // Multiplying by the team direction makes every team attack toward positive z, so the
            // same thresholds serve both sides.
            float z = pos.Z * Client.MyTeam.Direction;

            // Scores depth up the field, using -30 and 20 as the bounds of the range.
            eval = PRIRATIXMath.NormalizeFloat(z, -30f, 20f);

            // A spot deeper than z 20 and within 6.75 of the centre line earns a 0.1 bonus; for
            // example z 22 and x 3 gets the bonus, while x 8 does not.
            if (z > 20 && Math.Abs(x) < 6.75f)
            {
                eval += 0.1f;
            }

            return eval;
        }

        /// <summary>
        /// Evaluates the passing risk
        /// </summary>
        /// <param name="vSpot">The spot</param>
        /// <param name="target">The target for the pass</param>
        /// <returns>The result from [0,1], 1 is full risk of interception, 0 is no risk</returns>
        public float EvaluatePassRisk(Vector3 vSpot, Actor target)
        {
            // The pass is modelled as a straight line from the ball to the spot.
            Vector3 start = Ball.Position;
            Vector3 end = vSpot;

            //too short a pass
            if ((start - end).LengthSquared() < 25 && Math.Abs(start.X) < Field.MAX_X)
            {
                // A pass shorter than 5 units (squared length under 25) while the ball is inside
                // Field.MAX_X counts as full risk.
                return 1.0f;
            }

            // Once Ball.BallWasOverHalf is set, a receiver in its own half (direction-adjusted z
            // below 0) is rejected with full risk.
            if (Ball.BallWasOverHalf && target.Position.Z * target.MyTeam.Direction < 0)
            {
                return 1.0f;
            }

            float risk = 0;

            // Each opposing player adds to the risk; the sum is clamped to 1 at the end.
            foreach (Actor a in Client.OtherTeam.Players)
            {
                Vector3 closestLinePoint = Vector3.Zero;
                // This first dist is only used for the skip test below; the closest point on the
                // line is what matters afterwards.
                float dist = PRIRATIXMath.ProjectPointOnLine(a.Position, start, end, out closestLinePoint);

                //only care if they're ahead
                if (dist > 1.0f && PRIRATIXMath.LengthSq2D(target.Position - vSpot) < PRIRATIXMath.LengthSq2D(a.Position - vSpot))
                {
                    // An opponent more than 1 unit out along the projection and farther from the
                    // spot than the receiver is ignored.
                    continue;
                }

                // dist becomes the opponent's perpendicular distance to the pass line.
                dist = (closestLinePoint - a.Position).Length();

                if (Client.IsHardAI && a.IsHumanControlled())
                {
                    // Against a human-controlled opponent the hard AI adds that player's desired
                    // movement to the offset and subtracts a 2-unit margin.
                    Vector3 opPosition = (closestLinePoint - a.Position) + a.CNS.DesiredMovement;

                    dist = opPosition.Length();
                    dist -= 2f;
                }

                // Within 0.5 units of the line the opponent can intercept, so risk is maxed and
                // the loop stops.
                if (dist <= 0.5f)
                {
                    //opponent can intercept
                    risk = 1.0f;
                    break;
                }

                // Distance along the line over distance off it; 8 units along and 2 off gives 4,
                // which is then normalized between 1 and 10. dist is above 0.5 here, so there is
                // no division by zero.
                float dotMaxLine = (start - closestLinePoint).Length() / dist;

                dotMaxLine = PRIRATIXMath.NormalizeFloat(dotMaxLine, 1f, 10f);
                risk += dotMaxLine;
            }

            risk = MathHelper.Clamp(risk, 0, 1);
            return risk;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
        }

        /// <summary>
        /// Sets the state specific.
        /// </summary>
        /// <param name="newState">The new state.</param>
        public void SetStateSpecific(BrainState.State newState)
        {
            // Unlike SetState, this does not Reset the state.
            m_State = newState;
            newState.Brain = this;
        }

        /// <summary>
        /// Reuses the cached instance whose exact type matches, or creates one with Activator
        /// (which needs a parameterless constructor) in the first free slot; either way the state
        /// is Reset.
        /// </summary>
        public void SetState(Type stateType)
        {
            int state = 0;
            while (state < m_CachedBrainStates.Length)
            {
                // Because slots fill in order, a null slot means no instance of this type exists
                // yet.
                if (m_CachedBrainStates[state] == null) break;
                if (stateType == m_CachedBrainStates[state].GetType())
                {
                    SetStateSpecific(m_CachedBrainStates[state]);
                    m_State.Reset();
                    return;
                }
                state++;
            }

            // If all 18 slots hold other types, state equals the array length and this store
            // throws IndexOutOfRangeException.
            m_CachedBrainStates[state] = (BrainState.State)Activator.CreateInstance(stateType);
            SetStateSpecific(m_CachedBrainStates[state]);
            m_State.Reset();
        }

        /// <summary>
        /// This function returns a target position on the net for the shot, using the Controller that the Client is using
        /// </summary>
        /// <param name="rightStickPos">Position of joystick that is being used</param>
        /// <param name="mustPick">Ignore the joystick input, just pick a 'good' target using the best estimate</param>
        public void PickShotTarget(Vector2 rightStickPos, bool mustPick)
        {
            // The stick counts as pointed once its squared length exceeds 0.001.
            if (rightStickPos.LengthSquared() > 0.001f)
            {
                //pad is being pointed, override normal code
                if (GamePlay.MainCamera.Controller is SidelineCamera)
                {
                    // With the sideline camera the axes are swapped and one is flipped by team
                    // direction, so the stick matches the view.
                    float temp = rightStickPos.Y;
                    rightStickPos.Y = rightStickPos.X * Client.MyTeam.Direction;
                    rightStickPos.X = temp;
                }

                rightStickPos.Normalize();

                // Snaps the dominant axis to ±1 and keeps the other normalized component; (0.8,
                // 0.6) becomes (1, 0.6).
                if (Math.Abs(rightStickPos.X) > Math.Abs(rightStickPos.Y))
                {
                    rightStickPos.X = Math.Sign(rightStickPos.X);
                }
                else
                {
                    rightStickPos.Y = Math.Sign(rightStickPos.Y);
                }

                // Stick x sets a ±0.55 side offset; since 1.22 × 0.47 = 0.5734, stick y = 1 gives
                // height 0 and y = -1 gives 1.1468.
                var target = new Vector3(rightStickPos.X * 0.55f, 0.5734f + rightStickPos.Y * -1.22f * 0.47f,
                    Client.OtherTeam.GoalPosition.Z);
                Client.CNS.ShotTarget = target;

                return;
            }

            // Without stick input and mustPick, ShotTarget is left as it was.
            if (mustPick)
            {
                Client.CNS.ShotTarget = Client.OtherTeam.GoalPosition;
            }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public void Update()
        {
            // Blocked controls stop the actor and skip the state update entirely.
            if (MatchState.BlockedControls)
            {
                m_Client.CNS.DesiredMovement = Vector3.Zero;
                return;
            }
            if (GamePlay.Get().FaceOffMode)
            {
                m_Client.CNS.DesiredMovement = Vector3.Zero;
                // Faces the point (direction × 0.35, 0, 0) relative to the actor;
                // computer-controlled states just stand and face.
                m_Client.CNS.DesiredFacingDirection = new Vector3(Client.MyTeam.Direction * 0.35f, 0, 0) - m_Client.Position;

                if (State is BrainState.PadControlled)
                {
                    VirtualPad pad = (State as BrainState.PadControlled).Pad;

                    for (int i = 0; i < GamePlay.FaceoffButtons.Length; i++)
                    {
                        // A pressed button equal to FaceoffChoseButton wins the faceoff for this
                        // team; any other faceoff button hands it to the opponent.
                        if (pad.JustPressedButton(GamePlay.FaceoffButtons[i]))
                        {
                            if (GamePlay.Get().FaceoffChoseButton != GamePlay.FaceoffButtons[i])
                            {
                                GamePlay.Get().FaceoffWinnerDirection = Client.OtherTeam.Direction;
                                GamePlay.Get().StopFaceOff();
                            }
                            else
                            {
                                GamePlay.Get().FaceoffWinnerDirection = Client.MyTeam.Direction;
                                GamePlay.Get().StopFaceOff();
                            }

                            pad.ClearButtonQueue();
                        }
                    }

                    return;
                }
            }
            else //not faceoff
            {
                // The state runs first, and the goalie then always keeps left-hand mode.
                m_State.Update();

                if (Client.IsGoalie)
                {
                    Client.CNS.LeftHandMode = true;

                    return;
                }

                // Hands change only while carrying the ball, free to move and allowed to switch.
                if (Client.HasBall && Client.CNS.IsFreeToMove() && Client.CNS.CanSwitchHands())
                {
                    float nearestDistance = 0;
                    Actor nearestDefender = null;

                    foreach (Actor o in Client.OtherTeam.Players)
                    {
                        if (o.IsGoalie) continue;

                        var dist = (o.Position - Client.Position).LengthSquared();
                        var dot = Vector3.Dot(o.Position - Client.Position, Client.Matrix.Forward);

                        // Because && binds tighter, this means within 2 units in any direction, or
                        // within 5 units and in front.
                        if (dist < 4f || dot > 0f && dist < 25f)
                        {
                            // The null test admits the first candidate, since nearestDistance
                            // starts at 0.
                            if (dist < nearestDistance || nearestDefender == null)
                            {
                                nearestDefender = o;
                                nearestDistance = dist;
                            }
                        }
                    }

                    // The goal default is never used, because the hand is only changed when a
                    // defender was found.
                    Vector3 target = Client.OtherTeam.GoalPosition;
                    if (nearestDefender != null)
                    {
                        target = nearestDefender.Position;
                    }

                    if (nearestDefender != null)
                    {
                        // A defender on the right side (positive dot with Right) puts the ball in
                        // left-hand mode; a defender on the left sets right-hand mode.
                        if (Vector3.Dot(Client.Matrix.Right, target - Client.Position) > 0.0f)
                        {
                            //it's on the right side of character...
                            Client.CNS.LeftHandMode = true;
                        }
                        else
                        {
                            Client.CNS.LeftHandMode = false;
                        }
                    }
                }
            }
        }

        public float MoveTo(float x, float z)
        {
            return MoveTo(new Vector3(x, 0, z));
        }

        /// <summary>
        /// Sets an unnormalized flat movement toward pos and returns the squared distance; a target
        /// 3 units ahead gives movement of length 3 and returns 9, while anything within 0.1 units
        /// gives zero.
        /// </summary>
        public float MoveTo(Vector3 pos)
        {
            Vector3 dir = pos - Client.Position;
            dir.Y = 0;
            if (dir.LengthSquared() < 0.01f)
            {
                dir.X = dir.Z = dir.Y = 0;
            }

            Client.CNS.DesiredMovement = dir;

            return dir.LengthSquared();
        }

        public bool IsCatchingPass
        {
            get
            {
                // True only in the Offense state while it is chasing a pass.
                if (!(State is BrainState.Offense)) return false;

                return (State as BrainState.Offense).ChasePass;
            }
        }

        #region Free Lanes

        public void CheckForFreeLaneToGoal()
        {
            NumDefenders = 0;
            FreeLaneBlockedBy = null;
            Vector3 disp = Client.OtherTeam.GoalPosition - Client.Position;

            // Within 3 units of the goal the lane is free, and HasBreakAway keeps its previous
            // value.
            if (disp.LengthSquared() < 9)
            {
                HasFreeLaneToGoal = true;
                return;
            }

            disp = PRIRATIXMath.SafeNormalize(disp);
            // A breakaway is assumed until any non-goalie opponent lies within about 45 degrees
            // (cos 0.7) of the goal direction, at any distance.
            HasBreakAway = true;

            // The cone is about 45.6 degrees (cos 0.7) when the lane was free last time, and about
            // 36.9 degrees (cos 0.8) otherwise.
            float cosTestAngle = HasFreeLaneToGoal ? 0.7f : 0.8f;
            float cosTheta;
            Vector3 otherPlayerDisplacement;

            foreach (Actor a in Client.OtherTeam.Players)
            {
                if (a.IsGoalie) continue;

                otherPlayerDisplacement = a.Position - Client.Position;
                cosTheta = Vector3.Dot(PRIRATIXMath.SafeNormalize(otherPlayerDisplacement), disp);

                if (cosTheta > 0.7f)
                {
                    HasBreakAway = false;
                }

                // The first opponent within 5 units inside the cone blocks the lane; the early
                // return means later opponents are not checked for HasBreakAway.
                if (otherPlayerDisplacement.LengthSquared() <= 25 && cosTheta > cosTestAngle)
                {
                    FreeLaneBlockedBy = a;
                    HasFreeLaneToGoal = false;
                    return;
                }
            }

            HasFreeLaneToGoal = true;
        }

        #endregion
        #endregion
    }
}
