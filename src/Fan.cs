/*
 * Animates one seated crowd model and renders it into a slot of a billboard texture. Init loads
 * the model and effect, starts an idle clip at a random offset and builds the shared viewport
 * table once. Update chooses between idle and cheer clips, driven by the static CheerTime
 * countdown. Draw renders one of five view angles into the viewport for the given slot, using an
 * orthographic projection.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SkinnedModel;

namespace PRIRATIX
{
    public class Fan
    {
        private Effect m_Effect;
        private Model m_Model;
        public AnimationPlayer m_AnimationPlayer;
        private static Viewport[] m_Viewport;

        /// <summary>
        /// Threshold on normalized clip time at which Update picks a new clip; it is re-randomized
        /// at each switch.
        /// </summary>
        float endTime = .99F;
        /// <summary>
        /// Draw rewrites all five values at the start of every call, so the adjustments it makes
        /// never build up.
        /// </summary>
        float[] angles = new float[] { MathHelper.PiOver2, MathHelper.PiOver2 + MathHelper.PiOver4, MathHelper.Pi, -MathHelper.PiOver2 - MathHelper.PiOver4, -MathHelper.PiOver2 };
        
        /// <summary>
        /// Shared by every fan; each Fan's Update subtracts its own elapsed time from it.
        /// </summary>
        public static float CheerTime = 0;
        public void Init()
        {
            m_Model = ContentCacher.GetModel("../Animation/fanBaseModel");
            SkinningData d = (SkinningData)(m_Model.Tag as object[])[0];
            m_AnimationPlayer = new AnimationPlayer(new CallBackFunction(nullCallBack), d);
            m_Effect = ContentCacher.GetEffect("Shaders//SkinnedFan");
            m_AnimationPlayer.StartLoopingClip(Animations.Names.FAN_IDLE_SIT);
            // Advances this fan's clip by a random 0 to 4 time units, so instances do not start at
            // the same pose.
            m_AnimationPlayer.Update(PRIRATIXMath.RandomFloat(0, 4));
            InitViewPorts();
        }
        public void Update()
        {
            float time = MainGame.ElapsedTime;

            if (GameRecorder.IsPlayingBack)
            {
                // During recorder playback a fixed step of 1/240 replaces the frame's elapsed
                // time.
                time = 1 / 240F;
            }

            bool needCheer = false;
            if (CheerTime > 0)
            {
                CheerTime -= time;
                // While a cheer is active, a fan not already on a cheer clip is made to switch at
                // once instead of waiting for endTime.
                if(m_AnimationPlayer.CurrentClipName != Animations.Names.FAN_CHEER_1 && m_AnimationPlayer.CurrentClipName != Animations.Names.FAN_CHEER_2)
                {
                    needCheer = true;
                }
            }

            if (m_AnimationPlayer.NormalizedAnimationTime > endTime || needCheer)
            {
                if (CheerTime > 0)
                {
                    if (PRIRATIXMath.RandomInt(0, 100) < 50)
                        m_AnimationPlayer.BlendClip(Animations.Names.FAN_CHEER_1, .15f, true);
                    else
                        m_AnimationPlayer.BlendClip(Animations.Names.FAN_CHEER_2, .15f, true);
                    m_AnimationPlayer.SetTimeScalar(PRIRATIXMath.RandomFloat(.8f, 2));
                }
                else
                {
                    if (PRIRATIXMath.RandomInt(0, 100) < 50)
                    {
                        m_AnimationPlayer.BlendClip(Animations.Names.FAN_IDLE_SIT2, .2f, true);
                        m_AnimationPlayer.SetTimeScalar(PRIRATIXMath.RandomFloat(1, 2.3f));
                    }
                    else
                    {
                        m_AnimationPlayer.BlendClip(Animations.Names.FAN_IDLE_SIT, .4f, true);
                        m_AnimationPlayer.SetTimeScalar(PRIRATIXMath.RandomFloat(2, 4));
                    }
                }
                // During a cheer, endTime is limited by the remaining CheerTime: with 0.3 left it
                // becomes 0.3, and with 2 left it becomes 0.9.
                endTime = PRIRATIXMath.RandomFloat(.5f, .99F);

                if (CheerTime > 0)
                {
                    endTime = MathHelper.Min(.9f, CheerTime);
                    
                }
            }
            
            m_AnimationPlayer.Update(time);
            m_AnimationPlayer.UpdateWorldTransforms(Matrix.Identity);
            m_AnimationPlayer.UpdateSkinTransforms();
        }

        /// <summary>
        /// The table is built once and shared. Slots are 204 pixels wide and laid side by side, so
        /// slot 2 starts at x = 408.
        /// </summary>
        private static void InitViewPorts()
        {
            if (m_Viewport != null)
                return;

            m_Viewport = new Viewport[BillboardManager.NUM_FAN_MODELS];
            int width = 204;
            for (int i = 0; i < BillboardManager.NUM_FAN_MODELS; ++i)
            {
                m_Viewport[i] = new Viewport(i * width, 0, width, BillboardManager.TEXTURE_SIZE_Y);
            }
        }

        public void Draw(int viewNumber, int slot)
        {
            Matrix p = Matrix.CreateOrthographic(4, 4, 1, 50);
            // Replaces the projection above. The box spans x -0.5 to 0.5, y -0.5 to 2.5 and depth
            // 1 to 50.
            p = Matrix.CreateOrthographicOffCenter(-.5f,.5f,-.5f, 2.5f,1, 50);

            angles[0] = MathHelper.PiOver2;
            angles[1] = MathHelper.PiOver2 + MathHelper.PiOver4;
            angles[2] = MathHelper.Pi;
            angles[3] = -MathHelper.PiOver2 - MathHelper.PiOver4;
            angles[4] = -MathHelper.PiOver2;
            
            // When the camera looks more along Z than along X, and fight mode is off, the two
            // outer angles are pushed 0.5 radians further apart.
            if (System.Math.Abs(GamePlay.MainCamera.Forward.Z) > System.Math.Abs(GamePlay.MainCamera.Forward.X) && !MatchState.FightMode)
            {
                angles[0] += .5f;
                angles[4] -= .5f;
            }

            // Rotates the three middle angles: angle 1 gains 1.5π, angle 2 becomes 2π and angle 3
            // becomes -π/4.
            if ((GamePlay.MainCamera.Controller is SidelineCamera && Ball.Position.Z > 0)
                || (!(GamePlay.MainCamera.Controller is SidelineCamera) && GamePlay.MainCamera.Forward.Z > 0))
            {
                angles[1] += MathHelper.TwoPi * .75f;
                angles[2] += MathHelper.Pi;
                angles[3] += MathHelper.PiOver2;
            }

            m_Effect.Parameters["Bones"].SetValue(m_AnimationPlayer.SkinTransforms);
            GraphicsDevice d = Graphics.GFXDevice;
            d.Viewport = m_Viewport[slot];
            // Views the model from 10 units back along the camera's forward, looking at the
            // origin.
            Matrix v = Matrix.CreateLookAt(GamePlay.MainCamera.Forward * -10, Vector3.Zero, Vector3.Up);

            // viewNumber picks the rotation, from 0 to 4, and slot picks the viewport.
            m_Effect.Parameters["mViewProjection"].SetValue(Matrix.CreateRotationY(angles[viewNumber]) * v * p);

            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Each mesh part keeps the texture from the model's own effect while it is
                    // drawn with the skinned shader.
                    m_Effect.Parameters["Texture"].SetValue(part.Effect.Parameters["Texture"].GetValueTexture2D());
                    m_Effect.CurrentTechnique.Passes[0].Apply();

                    d.SetVertexBuffer(part.VertexBuffer);
                    d.Indices = part.IndexBuffer;
                    d.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        private void nullCallBack(object unused)
        {
            
        }
    }
}
