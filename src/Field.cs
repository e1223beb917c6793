/*
 * Field and goal dimensions as compile-time constants. The field spans 27 units in X and 60 in Z.
 * The two goal lines are not mirror images, at 25.1 and -24.98, and HALF_GOAL_WIDTH comes to 0.61.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class Field
    {
        public const float MAX_X            = 13.5F;
        public const float MIN_X            = -13.5F;
        public const float MAX_Z            = 30.0F;
        public const float MIN_Z            = -30.0F;
        public const float CORNER_RADIUS    = 7.0F;

        public const float POS_GOAL_Z       = 25.1F;

        public const float NEG_GOAL_Z       = -24.98F;
        public const float GOAL_HEIGHT      = 1.22F;
        public const float GOAL_WIDTH       = 1.22F;
        public const float HALF_GOAL_WIDTH  = GOAL_WIDTH * 0.5F;
    }
}
