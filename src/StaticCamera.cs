/*
 * A controller that reapplies a fixed field of view, world up, position and look-at point to its
 * camera on every update, passing 0.0 to SmoothMove.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class StaticCamera : CameraController
    {
        public Vector3 LookAt;
        public Vector3 Position;
        private float FOV;

        public StaticCamera(Vector3 lookAt, Vector3 position, float fov)
        {
            this.LookAt = lookAt;
            this.Position = position;
            this.FOV = fov;
        }

        public override void Update()
        {
            m_Camera.SetFOV(FOV);
            m_Camera.Up = Vector3.Up;
            SmoothMove(Position, LookAt, 0.0f);
        }
    }
}
