/*
 * Side-on camera that tracks the ball, leans toward the offensive team and slides along X as the
 * ball does.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class SidelineCamera : CameraController
    {
        public override void Update()
        {
            Vector3 target = Ball.Position;

            if (!Ball.HasOwner && Ball.Position.Y > Ball.TargetDest.Y)
            {
                // A loose ball above its destination is aimed 10% of the way toward it.
                target = Ball.TargetDest * 0.1f + target * 0.9f;
            }

            if (MatchState.OffensiveTeam != null)
            {
                target.Z += MatchState.OffensiveTeam.Direction * 5;
            }

            // Maps ball X from -13.5..13.5 to 0..1, e.g. X 0 gives 0.5; camera X then runs from
            // 0.1 to 14.5 and look-at X from -5.6 to 5.9.
            float amt = (target.X + 13.5f) / 27;

            Tweaker.UpdateValue("camera", "fov", 45f);

            m_Camera.SetFOV(45f);
            Vector3 targetPos = new Vector3(14.5f, 10, 0) * amt + new Vector3(0.1f, 10, 0) * (1 - amt);

            target.Y = 0;

            float maxz = 20;
            target.Z = MathHelper.Clamp(target.Z, -maxz, maxz);
            targetPos.Z = target.Z;

            float minx = -5.6f;
            float maxx = 5.9f;

            target.X = minx * (1 - amt) + maxx * amt;

            m_Camera.Up = Vector3.Up;

            SmoothMove(targetPos, target);
        }
    }
}
