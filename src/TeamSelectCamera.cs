/*
 * Holds a 45 degree FOV camera on a fixed position and look-at, easing there each update with
 * SmoothMove's default 0.95.
 */
using Microsoft.Xna.Framework;
using SkinnedModel;


namespace PRIRATIX
{
    class TeamSelectCamera : CameraController
    {

        public override void Update()
        {

            m_Camera.SetFOV(45f);
            Vector3 lookAt = new Vector3(0.5f, 0.4f, 0f);
            m_Camera.Up = Vector3.Up;
            Vector3 pos = new Vector3(-1.6f, 9.2f, 0f);
            SmoothMove(pos, lookAt);
        }
    }
}
