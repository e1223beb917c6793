/*
 * Camera for story mode that sits at a start point until Moving is set, then glides toward an end
 * point over 7000 units of MainGame.GameTimeStamp, always looking at a fixed target. IntroMode
 * swaps in a different target and end point and derives the start point from them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PRIRATIX;

namespace PRIRATIX
{
    internal class StoryModeCamera : CameraController
    {
        public bool Moving = false;
        /// <summary>
        /// Stamp of the first moving frame, or -1 before that; this class never resets it.
        /// </summary>
        float m_GameStamp = -1f;
        public bool IntroMode = false;
        MouseState previousState = Mouse.GetState();

        public override void Update()
        {
            float lerp = 0;
            if (Moving)
            {
                if (m_GameStamp < 0f) m_GameStamp = MainGame.GameTimeStamp;
                // The lerp factor comes from NormalizeFloat over the 7000-unit window that starts
                // at m_GameStamp; while not moving it stays 0, so the camera holds at startPos.
                lerp = PRIRATIXMath.NormalizeFloat(MainGame.GameTimeStamp, m_GameStamp, m_GameStamp + 7000);
            }

            m_Camera.Up = Vector3.Up;
            Vector3 startPos = new Vector3(0.0f, 1.567524f, 1.309409f);
            Vector3 endPos = new Vector3(0.0f, 1.499999f, 13.25358f);

            m_Camera.LookAt = new Vector3(0.0f, 0.4321555f, -6.937073f);

            if (IntroMode)
            {
                endPos = new Vector3(-6.73925f, 1.954812f, -4.11903f);
                // dir points from the look target toward endPos. The start is 10 units farther out
                // along it, and the end is pulled 1 unit back toward the target.
                Vector3 dir = PRIRATIXMath.SafeNormalize(endPos - new Vector3(-13.16175f, -2.071232f, -7.559556f));

                startPos = dir * 10f + endPos;

                m_Camera.LookAt = new Vector3(-13.16175f, -2.071232f, -7.559556f);
                endPos -= dir;

            }

            m_Camera.Position = Vector3.Lerp(startPos, endPos, lerp);
        }
    }
}
