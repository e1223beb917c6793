/*
 * Abstract base for a player's AI behaviour states. It holds shared Side and Depth ranges of the
 * pitch, accessors that reach through the Brain to its Client actor, empty event hooks for
 * subclasses to override, and a shot check that tests opponents against the shot line. Brain must
 * be set before any member that reads Client, CNS, Position or MyTeam, since each goes through
 * m_Brain. InitAreas then picks this player's sides from its role. Lineup is a state whose Update
 * does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PRIRATIX.BrainState;
namespace PRIRATIX.BrainState
{
    public abstract class State
    {
        private const float maxSide = 14.5f;
        private const float maxDepth = 31;

        #region Sides 
        /// <summary>
        /// RIGHT_SIDE and RIGHT_WING come from Flip of their left counterparts, so changing a left
        /// range also changes the right one.
        /// </summary>
        internal static Side LEFT_SIDE = new Side( 0, maxSide );
        internal static Side RIGHT_SIDE = LEFT_SIDE.Flip( );
        internal static Side MIDDLE_LANE = new Side( -6.75f, 6.75f );
        internal static Side ANY_SIDE = new Side( -maxSide, maxSide );
        internal static Side LEFT_WING = new Side( 6.75f, maxSide );
        internal static Side RIGHT_WING = LEFT_WING.Flip( );
        #endregion

        #region Depths 
        internal static Depth ANY_DEPTH = new Depth( -maxDepth, maxDepth );

        internal static Depth FRONT = new Depth( 0, maxDepth );
        internal static Depth BACK = new Depth( 0, -maxDepth );
        internal static Depth MIDFIELD = new Depth( -10, 10 );

        internal static Depth DEEP = new Depth( 15, maxDepth );
        #endregion

        public abstract void Update();

        protected Brain m_Brain;
        public Brain Brain
        {
            get
            {
                return m_Brain;
            }
            set
            {
                m_Brain = value;
            }
        }

        protected CNS CNS
        {
            get
            {
                return m_Brain.Client.CNS;
            }
        }

        protected Vector3 Position
        {
            get
            {
                return m_Brain.Client.Position;
            }
        }

        protected Actor Client
        {
            get
            {
                return m_Brain.Client;
            }
        }


        virtual public void OnNewBallOwner( Actor newOwner ){}

        virtual public void OnBallBounce( ){}

        virtual public void OnPassBegin( Actor passTarget ){}

        virtual public void PreUpdate(){}

        /// <summary>
        /// Every state hands control back to the CPU on reset, so overrides such as Lineup's call
        /// base.Reset first.
        /// </summary>
        virtual public void Reset()
        {
            Client.IsHuman = false;
        }

        /// <summary>
        /// Each state instance gets its own CPUPad.
        /// </summary>
        internal VirtualPad m_Pad = new CPUPad();

        public VirtualPad Pad
        {
            get
            {
                return m_Pad;
            }
        }

        public Team MyTeam
        {
            get
            {
                return Client.MyTeam;
            }
        }

        /// <summary>
        /// Target is Vector3.Zero whenever this returns false.
        /// </summary>
        internal bool CheckForShot( out Vector3 Target )
        {
            Target = Vector3.Zero;

            // Multiplying by the team's Direction measures how far forward the player is. For
            // example, Direction -1 at Z -20 gives 20, which passes, while Z -10 gives 10 and
            // returns at once.
            if ( Client.Position.Z * Client.MyTeam.Direction < 15.0f )
                return false;

            // Asks the Brain for a target with a random offset in [-1, 1] on both axes, then reads
            // the result back from CNS.ShotTarget.
            Brain.PickShotTarget( new Vector2( PRIRATIXMath.RandomFloat( -1.0f, 1.0f ), PRIRATIXMath.RandomFloat( -1.0f, 1.0f ) ), true );
            Vector3 myBestShotTarget = CNS.ShotTarget;

            bool takeShot = true;
            foreach ( Actor actor in Client.OtherTeam.Players )
            {
                // Goalies are left out of the blocking test.
                if ( actor.IsGoalie )
                    continue;

                Vector3 pointOnLine = Vector3.Zero;

                float scale = PRIRATIXMath.ProjectPointOnLine(
                   actor.Position,
                   Ball.Position,
                   myBestShotTarget,
                   out pointOnLine );

                float distToLine = ( pointOnLine - actor.Position ).LengthSquared( );
                // A squared distance under 4 means the opponent is within 2 units of the
                // ball-to-target line; a positive scale from ProjectPointOnLine is also required,
                // and one such opponent is enough to call off the shot.
                if ( distToLine < 4 && scale > 0 )
                {
                    takeShot = false;
                    break;
                }
            }

            if( takeShot )
            {
                Target = myBestShotTarget;
                return true;
            }

            return false;
        }


        internal void InitAreas()
        {
            // WingR and Center players take LEFT_SIDE as their own side; all other roles take the
            // right.
            if ( Client.Role == ActorRole.WingR || Client.Role == ActorRole.Center )
            {
                OTHER_SIDE = RIGHT_SIDE;
                MY_SIDE = LEFT_SIDE;
                OTHER_WING = RIGHT_WING;
                MY_WING = LEFT_WING;
            }
            else
            {
                OTHER_SIDE = LEFT_SIDE;
                MY_SIDE = RIGHT_SIDE;
                MY_WING = RIGHT_WING;
                OTHER_WING = LEFT_WING;
            }
        }

        // Null until InitAreas picks the sides for the client's role.
        internal Side OTHER_SIDE = null;
        /// <summary>
        /// These defaults stand until InitAreas runs.
        /// </summary>
        internal Side MY_SIDE = LEFT_SIDE;
        internal Side OTHER_WING = LEFT_WING;
        internal Side MY_WING = LEFT_WING;



    }

    internal class Lineup : State
    {
        private static float[] m_xSpots = new float[] { -0.7f, -0.7f, -0.7f, -0.7f };
        private static float[] m_zSpots = new float[] { -4.7f, -1.58f, 1.58f, 4.3f };

        int m_FlairCount;

        public override void Reset( )
        {
            base.Reset( );
            // A fresh random count is drawn on each reset.
            m_FlairCount = PRIRATIXMath.RandomInt( 200, 1000 );
        }

        public override void Update()
        {
        }
    }
}
