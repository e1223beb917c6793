/*
 * Loads the arena model once and draws it. LoadModel sorts the meshes by name into benches,
 * pre-fan, opaque and transparent groups. Draw and DrawTransparent render those groups in a fixed
 * order and change render states between them. Update eases two static door angles toward targets
 * set by ShowDoors and HideDoor, and Draw turns the two door meshes by those angles about a
 * vertical hinge line. Billboards are set up from the model's Tag and drawn between the pre-fan
 * and opaque groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SkinnedModel;

namespace PRIRATIX
{
    class Scene
    {
        public Vector3 LightPosition = new Vector3(0, 3, 0);

        /// <summary>
        /// Only X and Z bound the arena here; Y is 0 in both corners, and GroundPlaneHeight reads
        /// the floor height from it.
        /// </summary>
        public Vector3 ExtentsMin = new Vector3(-4.3f, 0, -4.3f);
        public Vector3 ExtentsMax = new Vector3(4.3f, 0, 4.3f);

        public Model Model = null;

        public Vector3 Center;

        private Effect m_Effect;
        private ModelMesh m_GlassMesh;
        private ModelMesh m_Benches;
        private ModelMesh m_HomeField;

        private List<ModelMesh> m_NetMeshes = new List<ModelMesh>();

        private List<ModelMesh> m_OpaqueMeshes = new List<ModelMesh>();

        private List<ModelMesh> m_PreFansMeshes = new List<ModelMesh>();

        Texture2D m_BaseHomeFieldTexture;

        private Effect logoEffect;

        SpriteFont m_CurrentBigScreenFont = GameScreen.bigScreenFont;

        public static bool NeedHomeFieldLogo = false;

        /// <summary>
        /// Static because the static door methods write them, so all Scene instances share them;
        /// index 0 drives door1, index 1 drives door2, in radians.
        /// </summary>
        static float[] doorAngles = new float[2];
        static float[] targetDoorAngles = new float[2];

        public float GroundPlaneHeight 
        { 
            get 
            {
                return ExtentsMin.Y; 
            }
        }

        /// <summary>
        /// Clearing only the depth buffer after the benches keeps their pixels but lets every later
        /// mesh draw over them whatever its depth. Billboards need culling off and
        /// non-premultiplied blending, and the default states are restored before the opaque
        /// meshes.
        /// </summary>
        public void Draw()
        {
            m_Benches.Draw();
            Graphics.GFXDevice.Clear(ClearOptions.DepthBuffer, Color.Black, 1.0f, 1);
            foreach (ModelMesh mesh in m_PreFansMeshes)
            {
                mesh.Draw();
            }

            Graphics.GFXDevice.RasterizerState = RasterizerState.CullNone;
            Graphics.GFXDevice.BlendState = BlendState.NonPremultiplied;
            BillboardManager.Draw();

            Graphics.GFXDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            Graphics.GFXDevice.BlendState = BlendState.Opaque;

            foreach (ModelMesh mesh in m_OpaqueMeshes)
            {
                // Translating by the hinge offset, rotating about Y and translating back turns the
                // door about a vertical line rather than the origin. The angle is capped at
                // PiOver2, so the 3π/4 target from HideDoor is never drawn; door2 uses the
                // mirrored Z offset and a negated angle.
                if (mesh == door1)
                {
                    mesh.Effects[0].Parameters["mViewProjection"].SetValue(Matrix.CreateTranslation(new Vector3(13.7f, 0, 1.8f)) * Matrix.CreateRotationY(Math.Min(MathHelper.PiOver2, doorAngles[0])) * Matrix.CreateTranslation(new Vector3(-13.7f, 0, -1.8f)) * GamePlay.MainCamera.ViewMatrix * GamePlay.MainCamera.ProjectionMatrix);
                }
                if (mesh == door2)
                {
                    mesh.Effects[0].Parameters["mViewProjection"].SetValue(Matrix.CreateTranslation(new Vector3(13.7f, 0, -1.8f)) * Matrix.CreateRotationY(-Math.Min(MathHelper.PiOver2, doorAngles[1])) * Matrix.CreateTranslation(new Vector3(-13.7f, 0, 1.8f)) * GamePlay.MainCamera.ViewMatrix * GamePlay.MainCamera.ProjectionMatrix);
                }
                mesh.Draw();
            }
        }

        public void DrawRenderTargets()
        {
            BillboardManager.DrawRenderTargets();
        }

        public void DrawTransparent()
        {

            foreach (ModelMesh mesh in m_NetMeshes)
            {
                mesh.Draw();
            }
        }

        /// <summary>
        /// Each call moves every angle a fixed fraction toward its target. With factor 0.82, angle
        /// 0 and target 3π/4 (about 2.356) become 0.424 after one call. Closing to 0 uses 0.95, so
        /// 2.356 only drops to 2.238. Because the opening target exceeds the drawn cap of π/2, the
        /// visible door reaches fully open in a few frames instead of only approaching it.
        /// </summary>
        public void Update()
        {
            BillboardManager.Update();

            for (int i = 0; i < 2; i++)
            {
                float speed = 0.82f;
                if (targetDoorAngles[i] == 0)
                    speed = 0.95f;
                doorAngles[i] = (doorAngles[i] * speed + targetDoorAngles[i] * (1 - speed));
            }
            
            
        }

        public void FansCelebrate()
        {
            
        }

        public static void ShowDoors()
        {
            targetDoorAngles[0] = 0;
            targetDoorAngles[1] = 0;
        }

        /// <summary>
        /// A positive direction opens door2. Any other value, 0 included, opens door1, and the other
        /// door's target is left as it was.
        /// </summary>
        public static void HideDoor(float direction)
        {
            if (direction > 0)
                targetDoorAngles[1] = 3 * MathHelper.PiOver2 / 2;
            else
                targetDoorAngles[0] = 3 * MathHelper.PiOver2 / 2;
        }
        
        ModelMesh door1;
        ModelMesh door2;

        /// <summary>
        /// Runs once per Scene: the assert requires Model to still be null.
        /// </summary>
        public void LoadModel(string name)
        {
            Debug.ErrorHandler.Assert(Model == null);

            Model = ContentCacher.GetModel("Environment\\" + name);

            EffectPool.RegisterCommonVariables(Model);

            foreach (ModelMesh mesh in Model.Meshes)
            {
                if (mesh.Name == "glassBarrier")
                {
                    m_GlassMesh = mesh;

                }
                if (mesh.Name == "field")
                {
                    m_HomeField = mesh;
                    m_BaseHomeFieldTexture = m_HomeField.MeshParts[0].Effect.Parameters["Texture"].GetValueTexture2D();
                }

                // Glass and any mesh whose name contains "net" only go to the transparent list.
                // Every other mesh lands in exactly one of benches, the pre-fan list or the opaque
                // list, and the doors stay in the opaque list.
                if (mesh.Name == "glassBarrier" || mesh.Name.Contains("net"))
                {
                    m_NetMeshes.Add(mesh);
                }
                else
                {
                    if (mesh.Name == "door1")
                    {
                        door1 = mesh;
                    }
                    if (mesh.Name == "door2")
                    {
                        door2 = mesh;
                    }
                    if (mesh.Name == "benches")
                    {
                        m_Benches = mesh;
                    }
                    else if ( mesh.Name == "playersEntrance" || mesh.Name == "playerBench" || mesh.Name == "playerBench1")
                    {
                        m_PreFansMeshes.Add(mesh);
                    }
                    else
                    {
                        m_OpaqueMeshes.Add(mesh);
                    }
                }
                if (mesh.Name.Contains("ring"))
                {
                    mesh.MeshParts[0].Effect.Parameters["Color"].SetValue(new Vector3(0.7f, 0.7f, 0.2f));
                }
            }
           
            // Removing and re-adding each door moves it to the end of the opaque list, so the
            // doors draw after all other opaque meshes.
            m_OpaqueMeshes.Remove(door1);
            m_OpaqueMeshes.Add(door1);

            m_OpaqueMeshes.Remove(door2);
            m_OpaqueMeshes.Add(door2);

            m_GlassMesh.Effects[0].Parameters["EnvironmentMap"].SetValue(ContentCacher.GetTexture("envMap"));

            // The model's Tag must be an object array holding the billboard matrices at index 0
            // and a string list at index 1.
            BillboardManager.Init((List<Matrix>)((object[]) Model.Tag)[0], (List<string>)((object[])Model.Tag)[1]);
        }
    }

    public class FightArea
    {
        public Vector3 Min;
        public Vector3 Max;
        public string Name;
    }
}
