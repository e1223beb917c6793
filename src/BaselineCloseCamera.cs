/*
 * Moves the close baseline camera each Update to follow the ball, or whoever owns it, from a fixed
 * offset taken from the "_CLOSE_baseline" tweak settings. The follow point is shifted along Z by
 * the direction of the owning or last-owning player's team, clamped to the rink, and eased toward
 * with SmoothMove.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class BaselineCloseCamera : CameraController
    {
        static CameraSettings settings = (CameraSettings)Tweaker.LoadSettings("_CLOSE_baseline", typeof(CameraSettings));
        
        public static void InitClass()
        { }

        public override void Update()
        {
            m_Camera.Up = Vector3.Up;
            m_Camera.SetFOV(settings.FOV);

            Vector3 ballPos = Ball.Position;
            if (Ball.HasOwner == true)
            {
                ballPos = Ball.Owner.Position;
            }
            else
            {
                // A loose ball is led slightly by 5% of its velocity, so the camera aims a little
                // ahead of where the ball is moving.
                ballPos += Ball.Velocity * 0.05f;
            }
            Actor entity = Ball.Owner;
            if (entity == null)
            {
                entity = Ball.PreviousOwner;
            }
            if (GamePlay.Get().FaceOffMode == true)
            {
                // During a face-off no team shift is applied, so the camera centres on the ball
                // itself.
                entity = null;
            }

            if (entity != null)
            {
                // The Z offset is Direction * (5 + Direction * 2), so it is not symmetric: for
                // Direction 1 it is 1 * 7 = 7, and for Direction -1 it is -1 * 3 = -3.
                ballPos.Z = ballPos.Z + entity.MyTeam.Direction * (5 + entity.MyTeam.Direction * 2);
            }

            Vector3 desiredPosition = settings.Position + new Vector3(ballPos.X, 0.0f,
                            MathHelper.Clamp(ballPos.Z, -22.0f, 23.0f));
            desiredPosition.X = MathHelper.Clamp(desiredPosition.X, -6.0f, 6.0f);

            Vector3 desiredTarget = settings.LookAt + new Vector3(ballPos.X, 0.0f,
                MathHelper.Clamp(ballPos.Z, -22.0f, 22.5f));
            desiredTarget.X = MathHelper.Clamp(desiredTarget.X, -6.0f, 6.0f);


            float distance = PRIRATIXMath.NormalizeFloat((desiredTarget - m_Camera.LookAt).Length(), 1.0f, 13.0f);
            // The blend factor is 0.99 minus 0.14 times the normalized look-at gap, so it ranges
            // from 0.99 down to 0.85 as the gap grows from 1 to 13 units.
            SmoothMove(desiredPosition, desiredTarget, 0.99f - distance * 0.14f);
        }
    }
}
