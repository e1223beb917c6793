using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public class ScenarioSettings
    {
        // Set up a scenario using this
        public Vector3 BallPos;
        public Vector3 BallVel;


    }
}
