/*
 * Camera controllers that each compute a target position and look-at every frame and pass them to
 * SmoothMove with a blend factor. ReplayCamera follows the goal scorer, BaselineCamera follows the
 * ball or its carrier along Z, and BaselineCameraReverse holds a Z-mirrored baseline spot. Offsets
 * and FOV come from the Tweaker settings named "replay" and "baseline".
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    class ReplayCamera:CameraController
    {
        bool firstFrame = true;

        static CameraSettings settings = (CameraSettings)Tweaker.LoadSettings("replay", typeof(CameraSettings));


        public static void InitClass()
        {
        }

        public override void Update()
        {
            Actor actor = Ball.GoalScorer;

            // With no goal scorer, the controller leaves the camera exactly as it was.
            if (actor == null)
            {

                return;
            }

            // Forward points from the opposing goal toward the scorer. The settings' Z offset is
            // the distance along that line and the Y offset is the height, measured from the ball
            // at a fixed height of 1.5.
            Vector3 forward = PRIRATIXMath.SafeNormalize(actor.Position - actor.OtherTeam.GoalPosition);

            m_Camera.Up = Vector3.Up;
            m_Camera.SetFOV(settings.FOV);

            Vector3 ballPos = Ball.Position;
            ballPos.Y = 1.5f;

            Vector3 pos = ballPos + forward * settings.Position.Z + settings.Position.Y * Vector3.Up;

            // Keeps the camera within Z ±29 and X ±13.5.
            pos.Z = MathHelper.Clamp(pos.Z, -29, 29);

            pos.X = MathHelper.Clamp(pos.X, -13.5f, 13.5f);

            Vector3 lookAt = ballPos + settings.LookAt.Z * forward + settings.LookAt.Y * Vector3.Up;

            // The SmoothMove factor is 0.98 normally. It drops to 0.1 when the camera is more than
            // 18 units from its target (squared distance above 324), and to 0 on the first frame.
            float f = 0.98f;
            if ((m_Camera.Position - pos).LengthSquared() > (18*18))
            {
                f = 0.1f;
            }

            if(firstFrame)
            {
                f = 0;
            }
            firstFrame = false;

            SmoothMove(pos, lookAt, f);
        }
    }

    /// <summary>
    /// Tweakable camera parameters. The controllers in this file read only Position, LookAt and
    /// FOV.
    /// </summary>
    public class CameraSettings
    {
        public Vector3 Position = new Vector3(10, 10, 10);
        public Vector3 LookAt;
        public float NearPlane = 1;
        public float FarPlane = 10000;
        public float FOV = 45;
    }

    class BaselineCamera:CameraController
    {
        static CameraSettings settings = (CameraSettings)Tweaker.LoadSettings("baseline", typeof(CameraSettings));


        public static void InitClass()
        {
        }

        public override void Update()
        {
            m_Camera.Up = Vector3.Up;
            m_Camera.SetFOV(settings.FOV);

            Vector3 ballPos = Ball.Position;

            if (Ball.HasOwner)
            {
                ballPos = Ball.Owner.Position;
            }

            // While someone carries the ball, the tracked point moves 7 units along the carrier's
            // team Direction. A carrier at Z 10 with Direction -1 gives Z 3.
            if (Ball.HasOwner)
            {
                ballPos.Z = ballPos.Z + Ball.Owner.MyTeam.Direction * 7;
            }

            // The ball's Z is clamped to ±20 for the position and to -18 to 20 for the look-at.
            // After the settings offset is added, X is clamped to ±4.
            Vector3 cameraTrackPos = settings.Position;
            cameraTrackPos += new Vector3(ballPos.X, 0, MathHelper.Clamp(ballPos.Z, -20.0f, 20.0f));
            cameraTrackPos.X = MathHelper.Clamp(cameraTrackPos.X, -4.0f, 4.0f);

            Vector3 lookAt = settings.LookAt;

            lookAt += new Vector3(ballPos.X, 0, MathHelper.Clamp(ballPos.Z, -18.0f, 20.0f));
            lookAt.X = MathHelper.Clamp(lookAt.X, -4.0f, 4.0f);

            SmoothMove(cameraTrackPos, lookAt, 0.98f);
        }
    }

    class BaselineCameraReverse:CameraController
    {
        public override void Update()
        {
            // Settings are loaded on every Update. The baseline position and look-at are used with
            // Z negated, and the ball is not tracked.
            CameraSettings settings = (CameraSettings)Tweaker.LoadSettings("baseline", typeof(CameraSettings));

            Vector3 pos = settings.Position;
            Vector3 lookAt = settings.LookAt;

            pos.Z = pos.Z * -1;
            lookAt.Z = lookAt.Z * -1;

            m_Camera.Up = Vector3.Up;

            m_Camera.SetFOV(settings.FOV);

            SmoothMove(pos, lookAt, 0.98f);
        }
    }
}
