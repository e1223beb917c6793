/*
 * Frames a target actor: the look-at sits TargetOffset from the actor's position, and the camera
 * sits 8.2 along the actor's forward and 1.94 up from it.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class EditPlayerCamera : CameraController
    {
        public Actor Target;
        public Vector3 TargetOffset = new Vector3(0f, 0.56f, 0.1f);
        public EditPlayerCamera()
        {
            // GamePlay.Get() must already hold a team with a player when this camera is created.
            Target = GamePlay.Get().Teams[0].Players[0];
        }
        public override void Update()
        {
            m_Camera.Up = Vector3.Up;
            Vector3 lookAt;
            Vector3 pos;
            Vector3 camOffset = new Vector3(8.2f, 1.94f, 0f);
            lookAt = Target.Position+TargetOffset;
            pos = lookAt+camOffset.X*Target.Matrix.Forward+camOffset.Y*Vector3.Up;
            SmoothMove(pos, lookAt, 0.95f);
        }
    }
}
