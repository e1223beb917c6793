/*
 * Holds one hit-test result: the hit point, a distance, the physics primitive struck and the
 * surface normal. Bone reinterprets that primitive's BoneIndex as an ActorPhysics.Bones value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PRIRATIX
{
    public class Collision
    {
        public Vector3 hitPoint;
        public float distance;
        public PhysicsPrimitive primitive;
        public Vector3 normal;
        
        public ActorPhysics.Bones Bone
        {
            get
            {
                return (ActorPhysics.Bones)primitive.BoneIndex;
            }
        }
    }
}
