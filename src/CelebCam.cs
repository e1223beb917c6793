/*
 * Celebration camera: once a goal scorer exists, it keeps the camera in front of and above that
 * actor, with offsets from the "_CELEB" settings, and smooths the move through SmoothMove.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class CelebCam : CameraController
    {
        /// <summary>
        /// Loaded once by the static initializer and shared by every instance.
        /// </summary>
        static CameraSettings settings = (CameraSettings)PRIRATIX.Tweaker.LoadSettings("_CELEB", typeof(CameraSettings));

        public static void InitClass()
        {
        }

        public override void Update()
        {
            Actor LookAtThisGuy = Ball.GoalScorer;
            if (LookAtThisGuy == null)
                return;

            m_Camera.Up = Vector3.Up;
            m_Camera.SetFOV(settings.FOV);

            Vector3 root = LookAtThisGuy.Position;
            // The offsets are taken along the scorer's forward direction and world up, so only the
            // Z and Y parts of each settings vector are used.
            Vector3 posTweak = root + settings.Position.Z * LookAtThisGuy.Matrix.Forward + settings.Position.Y * Vector3.Up;
            Vector3 lookTweak = root + settings.LookAt.Z * LookAtThisGuy.Matrix.Forward + settings.LookAt.Y * Vector3.Up;

            float speedMod = .85f;

            // 9*9*4 is 324, or 18 squared. A camera more than 18 units from its target passes 0.1
            // to SmoothMove instead of 0.85.
            if ((m_Camera.Position - posTweak).LengthSquared() > 9 * 9 * 4)
                speedMod = .1f;

            SmoothMove(posTweak, lookTweak, speedMod);
        }
    }
}
