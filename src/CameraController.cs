/*
 * Base for cameras that, on each Update, pick a goal position and look-at point and ease their
 * Camera toward them. SmoothMove orbits around the goal look-at, blending distance, heading and
 * height separately. It can cut straight to the goal once when InstantFrame is set.
 */
using System;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public abstract class CameraController
    {
        protected Camera m_Camera;
        /// <summary>
        /// One-shot flag: the next SmoothMove jumps to the goal, snaps the FOV and clears the flag.
        /// </summary>
        public bool InstantFrame;

        public abstract void Update();

        public void SetCamera(Camera cam)
        {
            m_Camera = cam;
        }
        /// <summary>
        /// This function smoothly changes the camera position and lookat
        /// </summary>
        /// <param name="pos">The final position for the camera.</param>
        /// <param name="lookAt">The final lookat for the camera.</param>
        protected void SmoothMove(Vector3 pos, Vector3 lookAt)
        {
            SmoothMove(pos, lookAt, 0.95f);
        }
        /// <summary>
        /// This function smoothly changes the camera position and lookat
        /// </summary>
        /// <param name="pos">The final position for the camera.</param>
        /// <param name="lookAt">The final lookat for the camera.</param>
        /// <param name="interp">1 - no movement at all, 0 - straight cut to the final pos and lookat</param>
        protected void SmoothMove(Vector3 pos, Vector3 lookAt, float interp)
        {
            if (InstantFrame)
            {
                m_Camera.Position = pos;
                m_Camera.LookAt = lookAt;
                m_Camera.InstantFOV();
                InstantFrame = false;
                return;
            }
            Vector3 horizontalDif;
            // The current and goal distances are both measured in the ground plane and blended by
            // interp, so distances of 20 and 10 at 0.95 give 19.5.
            horizontalDif = m_Camera.Position - lookAt;
            horizontalDif.Y = 0;
            float distances = horizontalDif.Length();

            horizontalDif = pos - lookAt;
            horizontalDif.Y = 0;
            float finalDistance = horizontalDif.Length();

            float compDistance = finalDistance * (1 - interp) + distances * (interp);

            float curHeading = PRIRATIXMath.ConvVecHeading(m_Camera.Position - lookAt);
            float finalHeading = PRIRATIXMath.ConvVecHeading(pos - lookAt);
            // The heading moves a (1 - interp) share of the difference on each call, about 5% of
            // the remaining turn at 0.95. The step is per call, not per second, and the position
            // is then rebuilt on a ring around the goal look-at.
            float headingDif = -PRIRATIXMath.DiffHeadings(finalHeading, curHeading);
            float compHeading = curHeading + headingDif * (1 - interp);
            Vector3 ringPart = new Vector3((float)Math.Sin(compHeading), 0, (float)Math.Cos(compHeading));
            ringPart *= compDistance;
            ringPart.Y = (m_Camera.Position.Y * interp) + pos.Y * (1 - interp);
            m_Camera.Position = new Vector3(lookAt.X, 0, lookAt.Z) + ringPart;

            m_Camera.LookAt = (m_Camera.LookAt * interp) + (lookAt * (1 - interp));
        }
    }
}
