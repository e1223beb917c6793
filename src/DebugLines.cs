/*
 * Collects debug lines and spheres during a frame in fixed static buffers and draws them in Draw.
 * Add stores each segment as two vertices. Draw renders each segment both as a thin stretched cube
 * and as a plain line, then discards all lines. Spheres are drawn as a scaled sphere model and can
 * survive later Draw calls through their hold time. Init must run first to load the effects and
 * models, and Clear drops everything queued.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    class DebugLines
    {
        /// <summary>
        /// Each line takes two vertices, so at most 6000 lines can be queued.
        /// </summary>
        const int MAX_POINTS = 12000;
        static VertexPositionColor[] m_Vertices = new VertexPositionColor[MAX_POINTS];
        static Model m_SphereModel, m_CubeModel;
        const int MAX_SPHERES = 500;

        struct Sphere
        {
            public Vector3 position;
            public float radius;
            public Color color;
            /// <summary>
            /// Number of extra Draw calls the sphere survives after the first one.
            /// </summary>
            public int holdTime;

            public void set(Vector3 pos, float radius, Color clr, int time)
            {
                this.position = pos;
                this.radius = radius;
                this.color = clr;
                this.holdTime = time;
            }
        }
        static Sphere[] m_Spheres = new Sphere[MAX_SPHERES];
        static int m_NumSpheres = 0;
        static Effect m_SphereEffect;

        static VertexDeclaration m_vertexDeclaration;

        static Effect m_Effect;
        static int m_NumLines = 0;

        public static void DebugSphere( Vector3 v0, float radius, Color color )
        {
            DebugSphere( v0, radius, color, 0 );
        }

        public static void DebugSphere( Vector3 v0, float radius, Color color, int holdTime )
        {
            // Requests beyond MAX_SPHERES are dropped silently, while excess lines are reported
            // through the debug strings.
            if ( m_NumSpheres >= m_Spheres.Length )
            {
                return;
            }
            m_Spheres[ m_NumSpheres ].set( v0, radius, color, holdTime );
            m_NumSpheres++;
        }

        public static void Add( Vector3 v0, Vector3 v1, Color color )
        {
            if ( m_NumLines >= MAX_POINTS / 2 )
            {
                MainGame.AddDebugString( "TOO MANY LINES!!!" );
                return;
            }

            // Line n occupies vertices 2n and 2n+1, the layout that LineList drawing expects.
            m_Vertices[ m_NumLines * 2 ].Position = v0;
            m_Vertices[ m_NumLines * 2 ].Color = color;
            m_Vertices[ m_NumLines * 2 + 1 ].Position = v1;
            m_Vertices[ m_NumLines * 2 + 1 ].Color = color;

            m_NumLines++;
        }

        public static void Init()
        {
            m_vertexDeclaration = new VertexDeclaration( VertexPositionColor.VertexDeclaration.GetVertexElements() );

            m_Effect = ContentCacher.GetEffect( "Shaders\\ColorOnly" );
            m_Effect.Parameters[ "mWorld" ].SetValue( Matrix.Identity );

            m_SphereEffect = ContentCacher.GetEffect( "Shaders\\DebugPrimitives" );

            m_SphereModel = ContentCacher.GetModel( "Misc\\debugSphere" );
            // Both debug models draw with the DebugPrimitives effect, whose Color and mWorld
            // parameters Draw sets for each shape.
            m_SphereModel.Meshes[ 0 ].MeshParts[ 0 ].Effect = m_SphereEffect;

            m_CubeModel = ContentCacher.GetModel( "Misc\\debugCube" );
            m_CubeModel.Meshes[ 0 ].MeshParts[ 0 ].Effect = m_SphereEffect;

            EffectPool.RegisterCommonVariables( m_SphereModel );
        }

        public static void Clear()
        {
            m_NumLines = 0;
            m_NumSpheres = 0;
        }

        public static void Draw()
        {
            Matrix matrix = Matrix.Identity;

            if ( m_NumLines > 0 )
            {
                // Builds a world matrix for each segment so that the cube model is centred on the
                // segment's midpoint, stretched along it by Up and kept thin by Right and Forward.
                for ( int i = 0; i < m_NumLines * 2; i += 2 )
                {
                    Vector3 vec = m_Vertices[ i + 1 ].Position - m_Vertices[ i ].Position;

                    matrix.Up = vec;

                    // Crossing with an axis nearly parallel to the segment would give a near-zero
                    // Right, so UnitX is used when the Y part of the unnormalised difference is
                    // 0.9 or more. For a segment from (0,0,0) to (0,2,0) the test fails and UnitX
                    // is used.
                    if ( Math.Abs( vec.Y ) < 0.9 )
                    {
                        matrix.Right = Vector3.Cross( Vector3.UnitY, PRIRATIXMath.SafeNormalize(vec) );
                    }
                    else
                    {
                        matrix.Right = Vector3.Cross( Vector3.UnitX, PRIRATIXMath.SafeNormalize(vec) );
                    }

                    // Forward is perpendicular to both Up and Right, which gives three orthogonal
                    // axes before they are scaled.
                    matrix.Forward = Vector3.Cross( PRIRATIXMath.SafeNormalize(matrix.Up), matrix.Right );

                    // Right and Forward become 0.01 long to set the thickness, while Up keeps half
                    // the segment length, reaching from the midpoint to each end.
                    matrix.Right = PRIRATIXMath.SafeNormalize(matrix.Right) * 0.01f;
                    matrix.Forward = PRIRATIXMath.SafeNormalize(matrix.Forward) * 0.01f;
                    matrix.Up /= 2;
                    matrix.Translation = ( m_Vertices[ i ].Position + m_Vertices[ i + 1 ].Position ) / 2;

                    Vector3 color = m_Vertices[ i ].Color.ToVector3();

                    foreach( ModelMesh mesh in m_CubeModel.Meshes )
                    {
                        foreach( Effect effect in mesh.Effects )
                        {
                            effect.Parameters[ "Color" ].SetValue( color );
                            effect.Parameters[ "mWorld" ].SetValue( matrix );
                        }
                        mesh.Draw();
                    }

                    
                }

                foreach ( EffectPass pass in m_Effect.CurrentTechnique.Passes )
                {
                    pass.Apply();

                    // For LineList the primitive count is the number of lines, not vertices.
                    Graphics.GFXDevice.DrawUserPrimitives<VertexPositionColor>( PrimitiveType.LineList, m_Vertices, 0, m_NumLines );
                }
                // Lines last for one Draw only and must be added again every frame.
                m_NumLines = 0;
            }

            if ( m_NumSpheres > 0 )
            {
                List<Sphere> tempList = new List<Sphere>();
                for ( int i = 0; i < m_NumSpheres; i++ )
                {
                    matrix = Matrix.CreateScale( m_Spheres[ i ].radius );
                    matrix.Translation = m_Spheres[ i ].position;

                    Vector3 color = m_Spheres[ i ].color.ToVector3();

                    foreach ( ModelMesh mesh in m_SphereModel.Meshes )
                    {
                        foreach ( Effect effect in mesh.Effects )
                        {
                            effect.Parameters[ "Color" ].SetValue( color );
                            effect.Parameters[ "mWorld" ].SetValue( matrix );
                        }
                        mesh.Draw();
                    }



                    // A sphere with holdTime 2 is drawn and kept with 1, drawn and kept with 0,
                    // then drawn and dropped, so it shows for three Draw calls.
                    if ( m_Spheres[ i ].holdTime > 0 )
                    {
                        m_Spheres[ i ].holdTime--;
                        tempList.Add( m_Spheres[ i ] );
                    }
                }
                // Surviving spheres are packed back to the front of the array in their old order,
                // so new spheres are appended after them.
                m_NumSpheres = 0;

                foreach ( Sphere sphere in tempList )
                {
                    m_Spheres[ m_NumSpheres++ ] = sphere;
                }
            }
        }

    }
}
