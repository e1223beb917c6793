/*
 * Brain states for a fight. FightAI makes a computer-controlled fighter try to break free or punch
 * now and then while grappling, and otherwise close in on its opponent. WatchFight moves a
 * bystander away from the camera's look-at point and, once it is far enough, turns it to face that
 * point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX.BrainState
{
    /// <summary>
    /// This state fights the opponent.
    /// It punches when close, otherwise it moves towards the opponent.
    /// </summary>
    public class FightAI : State
    {
        /// <summary>
        /// Counts updates spent grappling; it is never reset, so the rhythm carries over between
        /// grapples.
        /// </summary>
        int punchMeter = 0;
        public override void Update()
        {
            // Clearing movement first means any early return leaves the fighter standing still.
            CNS.DesiredMovement = Vector3.Zero;
            if (!CNS.IsFreeToMove() || MatchState.BlockedFightControls)
                return;

            float dist = (Position - CNS.Opponent.Position).Length();

            if (CNS.GrappleMode)
            {
                if (Client.HPPercentage < 0.3f)
                {//Try to escape by grab fighting style.
                    CNS.OnGrapplePressed();
                }
                else
                {
                    punchMeter += 1;
                    // Fires on counts 4, 20, 36 and so on, once every sixteen grappling updates.
                    if (punchMeter % 16==4)//Some random punching.
                        CNS.OnGrapplePunchPressed();
                }
                return;
            }
            if (dist < 1.5000f)
            {
                CNS.OnPunchPressed();
                return;
            }
            CNS.DesiredMovement = CNS.Opponent.Position - Position;
        }
    }
    public class WatchFight : State
    {
        public override void Update()
        {
            CNS.DesiredMovement = Vector3.Zero;
            if (!CNS.IsFreeToMove())
                return;

            // 16 is a squared 2D distance, so this applies within 4 units of the look-at point.
            if (PRIRATIXMath.LengthSq2D(Position - GamePlay.MainCamera.LookAt) < 16.0f)
            {
                // Beyond |X| 11.5 or |Z| 28, the bystander steps 3 units toward the origin
                // instead.
                if (Math.Abs(Position.X) > 11.5f || Math.Abs(Position.Z) > 28)
                {
                    Brain.MoveTo(Position + PRIRATIXMath.SafeNormalize(-Position) * 3.0f);
                }
                else
                {
                    Brain.MoveTo(Position + PRIRATIXMath.SafeNormalize(Position - GamePlay.MainCamera.LookAt) * 3.0f);
                }
            }
            else
                CNS.DesiredFacingDirection = GamePlay.MainCamera.LookAt - Position;
        }
    }
}
