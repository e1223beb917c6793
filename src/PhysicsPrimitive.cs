/*
 * Collision sphere placed on an actor bone by a local offset. CheckCollided passes both spheres'
 * previous and current centers to a sphere-sphere sweep, so motion between steps is tested as well
 * as the end positions. DebugDraw uses blue when colliding, red when active, and otherwise the
 * given color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
  public class PhysicsPrimitive {
    public int BoneIndex { get { return (int)Bone; } }
    public ActorPhysics.Bones Bone;
    public bool Active;
    public float Radius;
    public Vector3 Position;
    public Vector3 PreviousPosition;
    public Vector3 LocalOffset;
    public bool Colliding;

    public PhysicsPrimitive(Vector3 offset, float radius, ActorPhysics.Bones boneIndex) {
      Radius = radius;
      LocalOffset = offset;
      Bone = boneIndex;
    }

    public bool CheckCollided(PhysicsPrimitive pp) {
      return PRIRATIXMath.SphereSphereSweep(
                Radius, PreviousPosition, Position,
       pp.Radius, pp.PreviousPosition, pp.Position);
    }

    public void DebugDraw() {
      DebugDraw(Color.Gray);
    }

    public void DebugDraw(Color defaultColor) {
      DebugLines.DebugSphere(
        Position, Radius
        , Colliding ? new Color(0, 0, 255) :
          Active ? new Color(255, 0, 0) : defaultColor
      );
    }
  }
}
