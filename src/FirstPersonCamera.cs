using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class FirstPersonCamera:CameraController
    {

        private static CameraSettings settings = (CameraSettings)Tweaker.LoadSettings("firstPerson", typeof(CameraSettings));
        //Does nothing, only forces a call to class constructor
        public static void InitClass()
        {
        }
        //The thing to follow (a player)
        private Actor m_Target;
        //Ctor - Stores a target
        public FirstPersonCamera(Actor pl)
        {
            m_Target = pl;
        }
        //Update each frame
        /************************************************************************************/
        public override void Update()
        {

            m_Camera.Up = Vector3.Up;
            m_Camera.SetFOV(settings.FOV);
            SmoothMove(settings.Position, m_Target.Position);
        }


    }
}
