/*
 * Camera for cutscenes: each Update sets the field of view, fixes world up as the up vector, and
 * smoothly moves the camera toward Position while aiming at LookAt.
 */
using Microsoft.Xna.Framework;
using PRIRATIX;
using PRIRATIX.Debug;

namespace PRIRATIX
{
    internal class CutsceneCamera : CameraController
    {
        public Vector3 LookAt;
        public Vector3 Position;
        float FOV;

        public CutsceneCamera( )
            : base()
        {

        }

        public void SetView(Vector3 lookAt,Vector3 position,float FOV)
        {
        }
        public void SetView(Vector3 lookAt, Vector3 position, float FOV, float time)
        {
        }


        public override void Update()
        {
            m_Camera.SetFOV(FOV);
            m_Camera.Up = Vector3.Up;
            SmoothMove(Position, LookAt);
        }
    }
}
