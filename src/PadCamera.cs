/*
 * Free-fly camera driven by a VirtualPad. Each frame the right stick turns the view and the left
 * stick moves the position, and holding MENU_NEXT multiplies both by 10.
 */
using PRIRATIX;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    class PadCamera : CameraController
    {
        float m_Rotation = 0;
        float m_Pitch = 0;
        Vector3 m_Target = Vector3.Zero;

        VirtualPad m_Pad;

        public PadCamera(VirtualPad pad)
        {
            m_Pad = pad;
        }

        public override void Update()
        {
            float sensitivity = 0.01f;

            if (m_Pad.IsDown(Actions.MENU_NEXT))
            {
                sensitivity *= 10;
            }


            // These are per-frame angles, not running totals. Full right-stick X of 1 gives -0.01
            // radians of yaw this frame, or -0.1 with MENU_NEXT held.
            m_Rotation = m_Pad.RightStick.X * -sensitivity;

            m_Pitch = m_Pad.RightStick.Y * -sensitivity;


            Matrix dir = Matrix.CreateFromAxisAngle(m_Camera.Up, m_Rotation);
            dir *= Matrix.CreateFromAxisAngle(m_Camera.Right, m_Pitch);

            m_Target = Vector3.Transform(m_Camera.Forward, dir);

            m_Target = PRIRATIXMath.SafeNormalize(m_Target);

            // A near-zero direction resets the camera to position (1, 1, 1) looking along +Z.
            if (m_Target.LengthSquared() < 0.0001)
            {
                m_Target = new Vector3(0, 0, 1);
                m_Camera.Position = new Vector3(1, 1, 1);
            }

            m_Camera.Up = Vector3.Up;

            Vector3 velocity = Vector3.Zero;

            velocity += m_Pad.LeftStick.X * m_Camera.Right;
            velocity += m_Pad.LeftStick.Y * -m_Camera.Forward;

            // The step is stick × sensitivity × 10: full left stick moves 0.1 per frame, or 1 with
            // MENU_NEXT held.
            m_Camera.Position = velocity * sensitivity * 10 + m_Camera.Position;

            m_Camera.LookAt = m_Camera.Position + m_Target;
            
        }
    }
}
