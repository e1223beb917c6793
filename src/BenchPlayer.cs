/*
 * Renders one seated player model with a fixed bench pose, textured per player. Init loads the
 * skinned model, computes the sitting pose once and must run before Draw. Draw reuses those skin
 * transforms on every call and only swaps the clothing textures by player index.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    public class BenchPlayer
    {
        Effect m_Effect;
        Effect m_TransParentEffect;
        Model m_Model;
        public AnimationPlayer m_AnimationPlayer;

        public void Init()
        {
            m_Model = ContentCacher.GetModel( "../Animation/baseModel" );

            // The model's Tag is an object array; its first element holds the skinning data the
            // animation player needs.
            SkinnedModel.SkinningData skinningData = (SkinnedModel.SkinningData)( m_Model.Tag as object[] )[ 0 ];

            m_AnimationPlayer = new AnimationPlayer( nullCallBack, skinningData );

            // Cloned so that setting Bones, Texture and the view-projection here leaves the effect
            // shared through the content cache unchanged.
            m_Effect = ContentCacher.GetEffect( "Shaders//SkinnedModel" ).Clone();

            m_Effect.Parameters[ "offset" ].SetValue( Matrix.Identity );

            m_AnimationPlayer.StartLoopingClip( Animations.Names.BENCH_SIT );

            // Advancing one second and computing world and skin transforms once fixes a single
            // pose, and nothing updates it later.
            m_AnimationPlayer.Update( 1.0f );
            m_AnimationPlayer.UpdateWorldTransforms( Matrix.Identity );
            m_AnimationPlayer.UpdateSkinTransforms();
        }

        public void Draw( int index )
        {
            // The orthographic box spans half a unit each side, from 0.3 below to 1.7 above the
            // origin, so the figure's framing does not depend on camera distance.
            Matrix projection = Matrix.CreateOrthographicOffCenter(
                        -0.5f, 0.5f, -.3f, 1.7f, 1, 50.0f );
            m_Effect.Parameters[ "Bones" ].SetValue( m_AnimationPlayer.SkinTransforms );

            EffectParameter texParameter = m_Effect.Parameters[ "Texture" ];

            // The eye sits ten units behind the origin along the main camera's forward axis, so
            // the figure is seen from the game view's direction.
            Matrix ViewMatrix = Matrix.CreateLookAt( GamePlay.MainCamera.Forward * -10, Vector3.Zero, Vector3.Up );

            m_Effect.Parameters[ "mViewProjection" ].SetValue( Matrix.CreateRotationY( -MathHelper.PiOver2 ) * ViewMatrix * projection );

            GraphicsDevice device = Graphics.GFXDevice;

            foreach ( ModelMesh mesh in m_Model.Meshes )
            {
                foreach ( ModelMeshPart part in mesh.MeshParts )
                {
                    if ( mesh == ActorManager.m_ShirtMesh )
                    {
                        texParameter.SetValue( ActorManager.m_ShirtTexture[ index ] );
                    }
                    else if ( mesh == ActorManager.m_ShortsMesh )
                    {
                        // Shorts and helmet textures are per team: integer division maps indices 0
                        // to NUM_PLAYERS_PER_TEAM minus one to entry 0, and the next block to
                        // entry 1.
                        texParameter.SetValue( ActorManager.m_ShortsRenderTargets[ index / Team.NUM_PLAYERS_PER_TEAM ] );
                    }
                    else if ( mesh == ActorManager.m_HelmetMesh )
                    {
                        texParameter.SetValue( ActorManager.m_HelmetRenderTargets[ index / Team.NUM_PLAYERS_PER_TEAM ] );
                    }
                    else
                    {
                        texParameter.SetValue( part.Effect.Parameters[ "Texture" ].GetValueTexture2D() );
                    }

                    m_Effect.CurrentTechnique.Passes[ 0 ].Apply();

                    device.SetVertexBuffer( part.VertexBuffer );
                    device.Indices = part.IndexBuffer;


                    device.DrawIndexedPrimitives( PrimitiveType.TriangleList,
                        part.VertexOffset, 0, part.NumVertices,
                        part.StartIndex, part.PrimitiveCount );
                }
            }
        }

        void nullCallBack( object unused )
        {
        }
    }
}
