/*
 * Camera controller for a fight between MatchState.Fighter1 and Fighter2, using tweakable settings
 * loaded for normal and grapple views. Each Update frames the fighters' midpoint from the side,
 * perpendicular to the line between them, and eases toward it with SmoothMove. The constructor
 * schedules FastCam, which unblocks controls and changes the smoothing speed from 0.98 to 0.76.
 */
using System;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class FightCamera : CameraController
    {
        public static void InitClass() {}

        static CameraSettings normalsettings = (CameraSettings)Tweaker.LoadSettings("_FIGHT", typeof(CameraSettings));

        static CameraSettings grappleSettings = (CameraSettings)Tweaker.LoadSettings("_GRAPPLE", typeof(CameraSettings));

        float speed = 0.98f;

        public FightCamera()
        {
            EventScheduler.ScheduleFunction(FastCam, 2000);
        }

        private void FastCam()
        {
            MatchState.BlockedControls = false;
            speed = 0.76f;
        }

        public static bool FlipLine = false;

        public override void Update()
        {
            CameraSettings settings = normalsettings;

            Actor fight1 = MatchState.Fighter1;
            Actor fight2 = MatchState.Fighter2;

            // Grapple mode of the first fighter selects the grapple settings and a fixed speed of
            // 0.97.
            if (fight1.CNS.GrappleMode)
            {
                settings = grappleSettings;
            }

            Vector3 line = fight1.Position - fight2.Position;

            FlipLine = false;

            Vector3 pos = (fight1.Position + fight2.Position) / 2;
            
            float distFactor = (float)Math.Tan(MathHelper.ToRadians(settings.FOV / 2 * settings.Position.Z));
            
            float dist = Math.Max(3f, (line.Length() + 2) / 2 / distFactor);
            dist /= 2;
            dist /= distFactor;

            Vector3 faceTo = Vector3.Zero;

            // Fighters closer than about 0.32 apart (squared 0.1) leave faceTo zero, so the camera
            // is offset only by height and by X times the unnormalized line.
            if (line.LengthSquared() > 0.1f)
            {
                line = PRIRATIXMath.SafeNormalize(line);
                faceTo = PRIRATIXMath.SafeNormalize(Vector3.Cross(Vector3.Up, line));
            }

            m_Camera.Up = Vector3.Up;

            m_Camera.SetFOV(settings.FOV);

            float y = settings.Position.Y;

            float sp = speed;
            if (fight1.CNS.GrappleMode)
            {
                sp = 0.97f;
            }

            // Camera: midpoint raised by Position.Y, out sideways by Position.Z and along the
            // fighter line by Position.X; target: midpoint raised by LookAt.Y and out by LookAt.Z.
            SmoothMove(pos + y * Vector3.Up +
                           faceTo * settings.Position.Z +
                           settings.Position.X * line, 
                       pos + settings.LookAt.Y * Vector3.Up +
                             faceTo * settings.LookAt.Z, sp);
           
        }
    }
}
