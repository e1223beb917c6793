/*
 * Base for placed objects, holding a world matrix for position and orientation plus a public
 * velocity.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace PRIRATIX
{
    public class Entity
    {
        //position and orientation
        protected Matrix m_Matrix = Matrix.Identity;
        public Matrix Matrix
        {
            get
            {
                return m_Matrix;
            }
            set
            {
                // Rejects a matrix whose translation X or forward X is NaN; only those two
                // components are checked.
                if (Single.IsNaN(value.Translation.X))
                {
                    throw new Exception("NAN found");
                }
                if (Single.IsNaN(value.Forward.X))
                {
                    throw new Exception("NAN found");
                }

                m_Matrix = value;
            }
        }
        //position and orientation
        public Vector3 Position
        {
            get
            {
                return m_Matrix.Translation;
            }
            set
            {
                // Writes m_Matrix directly, so positions set here skip the NaN check in Matrix.
                m_Matrix.Translation = value;
            }
        }

        public Vector3 Velocity;

    }
}
