/*
 * Free camera driven by mouse movement between frames: the wheel moves it forward or back, a
 * right-button drag pans it and a left-button drag turns it. previousState is first captured when
 * the object is built and is replaced at the end of each Update, so every change is measured from
 * the previous call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    class MouseCameraController : CameraController
    {
        private MouseState previousState = Mouse.GetState();

        public override void Update()
        {
            m_Camera.Up = Vector3.Up;
            MouseState currentState = Mouse.GetState();

            KeyboardState currentKbState = Keyboard.GetState();

            int dWheel     = currentState.ScrollWheelValue - previousState.ScrollWheelValue;
            int dX         = currentState.X - previousState.X;
            int dY         = currentState.Y - previousState.Y;

            // Step per wheel unit. Left Control multiplies it by 10 and Left Alt by 0.05: 0.05
            // becomes 0.5, 0.0025, or 0.025 with both held. A wheel change of 120 moves 6 units at
            // the base rate.
            float fudge    = 0.05F;

            if (currentKbState.IsKeyDown(Keys.LeftControl))
            {
                fudge *= 10;
            }
            if (currentKbState.IsKeyDown(Keys.LeftAlt))
            {
                fudge *= 0.05F;
            }

            if (dWheel != 0)
            {
                m_Camera.MoveForward(dWheel * fudge);
            }

            // The right button takes priority, so holding both buttons pans and never turns.
            if (currentState.RightButton == ButtonState.Pressed)
            {
                float camFudge = 0.1F;
                if (currentKbState.IsKeyDown(Keys.LeftAlt))
                {
                    camFudge *= 0.05F;
                }
                m_Camera.MoveRight(-dX * camFudge);
                m_Camera.MoveUp(dY * camFudge);
            }

            else if (currentState.LeftButton == ButtonState.Pressed)
            {
                if (dY != 0)
                {
                    // Turning uses a fixed 0.001 per pixel, which the modifier keys do not change.
                    m_Camera.AddPitch(-dY * 0.001F);
                }

                if (dX != 0)
                {
                    m_Camera.AddYaw(-dX * 0.001F);
                }
            }

            previousState = currentState;
        }
    }
}
