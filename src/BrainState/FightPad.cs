/*
 * Reads one virtual pad each frame and turns it into fighter commands through CNS. The left stick
 * is projected onto the ground along the main camera's right and up vectors to give
 * DesiredMovement. Queued A, B and Y presses trigger punch, block and grapple.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX.BrainState
{
    /// <summary>
    /// This state represents pad-controlled fighting.
    /// </summary>
    public class FightPad : State
    {
        /// <summary>
        /// The index of the controlling pad for this state.
        /// </summary>
        public int Index { get { return m_Pad.Index; } }
        /// <summary>
        /// Index dereferences m_Pad, so it relies on the pad given here.
        /// </summary>
        public FightPad(VirtualPad pad)
        {
            m_Pad = pad;
        }

        private void CheckConnected()
        {
            if (m_Pad != null && m_Pad.IsConnected == false && MainGame.GameplayMode == true)
            {
                HUD.Get().OnDisconnectedPad(m_Pad);
            }
        }

        /// <summary>
        /// Handles input.
        /// </summary>
        public override void Update()
        {

            // While fight controls are blocked, the fighter is held still and nothing else in this
            // method runs.
            if (MatchState.BlockedFightControls)
            {
                CNS.DesiredMovement = Vector3.Zero;
                return;
            }
            Client.IsHuman = true;
            CheckConnected();
            CNS.FaceBall = false;

            Vector3 leftStickHoriz = GamePlay.MainCamera.Right;
            // Flattening keeps movement on the ground. Normalizing a zero vector gives NaN, which
            // is replaced with zero, for example when the camera's right vector points straight
            // up.
            leftStickHoriz.Y = 0;
            leftStickHoriz.Normalize();
            if (float.IsNaN(leftStickHoriz.X))
                leftStickHoriz = Vector3.Zero;
            Vector3 rightStickHoriz = leftStickHoriz * m_Pad.RightStick.X;
            leftStickHoriz *= m_Pad.LeftStick.X;

            Vector3 leftStickVert = GamePlay.MainCamera.Up;
            leftStickVert.Y = 0;
            leftStickVert = PRIRATIXMath.SafeNormalize(leftStickVert);
            Vector3 rightStickVert = leftStickVert * -m_Pad.RightStick.Y;
            leftStickVert *= -m_Pad.LeftStick.Y;

            Vector3 movementLeftStick = leftStickVert + leftStickHoriz;
            Vector3 movementRightStick = rightStickVert + rightStickHoriz;

            // Only strong tilts are clamped to length 1: a stick at (0.8, 0.8) gives length 1.13
            // and becomes 1, while (0.5, 0.5) has a squared length of exactly 0.5 and stays at
            // 0.707.
            if (movementLeftStick.LengthSquared() > 0.5f)
                movementLeftStick.Normalize();

            CNS.DesiredMovement = movementLeftStick;

            // Grapple and block require a fighter that is free to move, and Y wins over B; A is
            // passed on regardless.
            if (CNS.IsFreeToMove())
            {
                if (Pad.IsQueued(Buttons.Y))
                    CNS.OnGrapplePressed();
                else if (Pad.IsQueued(Buttons.B))
                    CNS.OnBlockPressed();
            }

            if (Pad.IsQueued(Buttons.A))
                CNS.OnPunchPressed();

        }
    }
}
