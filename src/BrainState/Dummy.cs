using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX.BrainState
{
    /// <summary>
    /// This is a state that you can use to approach a point.
    /// Whenever the state is entered, this point is set.
    /// </summary>
    public class Dummy : State
    {
        public override void Update()
        {
            CNS.DesiredMovement = Vector3.Zero;
            CNS.FaceBall = false;
            Brain.MoveTo(Position);
        }
    }
}
