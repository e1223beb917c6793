/*
 * Holds shared graphics state as statics: the device, effect parameters, team colours and a render
 * target, with helpers built around them. The draw helpers bind each mesh part's vertex and index
 * buffers to GFXDevice and issue indexed triangle-list draws. They differ in which effect they
 * use, which passes they apply and whether they set mWorld. Other helpers convert pixel
 * coordinates to screen-relative ones, set an effect parameter on named meshes, paint a colour
 * grid into a render target and derive a bounding radius from a mesh's vertices through the
 * ExtractData chain. GFXDevice must be set before any helper that uses it is called.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    class Graphics
    {
        public static EffectParameter ViewProjectionParameter = null;
        public static EffectParameter ViewParameter = null;
        public static EffectParameter CameraPositionParameter = null;

        public static EffectParameter TimeStampParameter = null;

        public static EffectParameter MinExtentsParameter = null;
        public static EffectParameter MaxExtentsParameter = null;
        public static EffectParameter LightPositionParameter = null;

        public static GraphicsDevice GFXDevice;

		public static GraphicsDeviceManager GFXDeviceManager;

        public static Effect m_FansEffect;

        //scaling factor between the game res and the screen res
        public static float FontScale;

        public static float AspectConvert;

        /// <summary>
        /// The colour grid last passed to CreateTexture, stored as rows of colours.
        /// </summary>
        public static Color[][] m_TeamColors;

        public struct Resolution
        {
            public int Width, Height;
            public Resolution( int w, int h )
            {
                Width = w;
                Height = h;
            }
            
            public string Description
            {
                get { return Width + " x " + Height; }
            }
        };

        /// <summary>
        /// Replaced on every CreateTexture call; the texture that call returns is this same object.
        /// </summary>
        public static RenderTarget2D renderTarget;

        public static void LoadPublicEffects()
        {
            m_FansEffect = ContentCacher.GetEffect( "Shaders/Fans" );
        }

        public static Boolean IsNarrowScreen()
        {
            // Below 1.5 counts as narrow: 4:3 (1.33) is narrow, while 16:9 (1.78) is not.
            return GFXDevice.Viewport.AspectRatio < 1.5f;
        }

        public static Vector2 ConvertToRelative( Vector2 vec )
        {
            // Divides pixel coordinates by the viewport size, so (640, 360) on a 1280 by 720
            // viewport gives (0.5, 0.5).
            return new Vector2( vec.X / GFXDevice.Viewport.Width, vec.Y / GFXDevice.Viewport.Height );
        }

        public static Vector2 ConvertToRelative( float X, float Y )
        {
            return new Vector2( X / GFXDevice.Viewport.Width, Y / GFXDevice.Viewport.Height );
        }

        public static void DrawSimpleModel( ModelMesh mesh )
        {
            // Uses only the mesh's first part, its first effect and pass 0; any further parts are
            // not drawn.
            ModelMeshPart part = mesh.MeshParts[ 0 ];

            GFXDevice.SetVertexBuffer( part.VertexBuffer );
            GFXDevice.Indices = part.IndexBuffer;

            Effect effect = mesh.Effects[ 0 ];

            effect.CurrentTechnique.Passes[ 0 ].Apply();

            GFXDevice.DrawIndexedPrimitives( PrimitiveType.TriangleList,
                part.VertexOffset, 0, part.NumVertices,
                part.StartIndex, part.PrimitiveCount );
        }

        public static void SetMeshEffectParameter( Model model, string meshName, string parmaeterName, Object parameterValue )
        {
            foreach ( ModelMesh mesh in model.Meshes )
            {
                // Mesh names match regardless of case, and every mesh with that name is updated.
                if ( mesh.Name.ToLower().Equals( meshName.ToLower() ) )
                {
                    foreach ( Effect effect in mesh.Effects )
                    {
                        // The value's runtime type picks the SetValue overload. A Color is passed
                        // as a Vector3, which drops its alpha, and any unsupported type is
                        // reported as an error once per effect.
                        if ( parameterValue is Color )
                        {
                            effect.Parameters[ parmaeterName ].SetValue( ( (Color)parameterValue ).ToVector3() );
                        }
                        else if ( parameterValue is Vector3 )
                        {
                            effect.Parameters[ parmaeterName ].SetValue( (Vector3)parameterValue );
                        }
                        else if ( parameterValue is float )
                        {
                            effect.Parameters[ parmaeterName ].SetValue( (float)parameterValue );
                        }
                        else if ( parameterValue is Matrix )
                        {
                            effect.Parameters[ parmaeterName ].SetValue( (Matrix)parameterValue );
                        }
                        else if (parameterValue is TextureCube)
                        {
                            effect.Parameters[parmaeterName].SetValue((TextureCube)parameterValue);
                        }
                        else
                        {
                            Debug.ErrorHandler.Error( "can't find effect parameter name: " + parmaeterName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each part draws with its own effect: its mWorld is set to the same matrix and every pass
        /// is applied.
        /// </summary>
        public static void DrawModel(Model model, Matrix matrix)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    GFXDevice.SetVertexBuffer(part.VertexBuffer);
                    GFXDevice.Indices = part.IndexBuffer;

                    Effect effect = part.Effect;
                    effect.Parameters["mWorld"].SetValue(matrix);

                    for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
                    {
                        effect.CurrentTechnique.Passes[i].Apply();

                        GFXDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            part.VertexOffset, 0, part.NumVertices,
                            part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// Draws each part once per transform. The buffers are bound once per part, and only pass 0
        /// of the part's effect is applied for each copy.
        /// </summary>
        public static void DrawModels(Model model, Matrix[] transforms)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Effect effect = part.Effect;

                    GFXDevice.SetVertexBuffer(part.VertexBuffer);
                    GFXDevice.Indices = part.IndexBuffer;

                    foreach (Matrix transform in transforms)
                    {
                        // mWorld must be set before Apply, because Apply commits the parameter
                        // values used by the draw that follows.
                        effect.Parameters["mWorld"].SetValue(transform);
                        effect.CurrentTechnique.Passes[0].Apply();

                        GFXDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                            part.VertexOffset, 0, part.NumVertices,
                            part.StartIndex, part.PrimitiveCount);
                    }
                }
            }
        }

        /// <summary>
        /// A weighted sum of the channels scaled to 0..1: pure green (0, 255, 0) gives 0.7152 and
        /// white gives 1.0.
        /// </summary>
        private float CalculateLuminance(Color color)
        {
	        const float redWeight = 0.2126f;
	        const float greenWeight = 0.7152f;
	        const float blueWeight = 0.0722f;

	        // Normalize the components to 0..1
	        float normalizedR = color.R/255.0f;
	        float normalizedG = color.G/255.0f;
	        float normalizedB = color.B/255.0f;

	        // Calculate the luminance
	        return normalizedR*redWeight + normalizedG*greenWeight + normalizedB*blueWeight;
        }

        /// <summary>
        /// The given effect replaces the model's own on every mesh. mWorld is set once before the
        /// loop, and only the first part of each mesh is drawn, with all passes.
        /// </summary>
        public static void DrawModel(Model model, Effect effect, Matrix matrix)
        { 
            effect.Parameters["mWorld"].SetValue(matrix);

            foreach (ModelMesh mesh in model.Meshes)
            {
                ModelMeshPart part = mesh.MeshParts[0];

                GFXDevice.SetVertexBuffer(part.VertexBuffer);
                GFXDevice.Indices = part.IndexBuffer;

                for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
                {
                    effect.CurrentTechnique.Passes[i].Apply();

                    GFXDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                        part.VertexOffset, 0, part.NumVertices,
                        part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Works like the overload above but leaves mWorld and all other parameters to the caller.
        /// </summary>
        public static void DrawModel(Model model, Effect effect)
        { 
            for (int j = 0; j < model.Meshes.Count; j++)
            {
                ModelMesh mesh = model.Meshes[j];

                ModelMeshPart part = mesh.MeshParts[0];

                GFXDevice.SetVertexBuffer(part.VertexBuffer);
                GFXDevice.Indices = part.IndexBuffer;

                for (int i = 0; i < effect.CurrentTechnique.Passes.Count; i++)
                {
                    effect.CurrentTechnique.Passes[i].Apply();

                    GFXDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                        part.VertexOffset, 0, part.NumVertices,
                        part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Paints colors as a grid into a new 256 by 256 render target: row j fills a horizontal
        /// band and each of its entries fills an equal cell. Integer division sizes the cells, so a
        /// row with three entries gets cells 85 wide at x 0, 85 and 170, leaving the last pixel
        /// column unpainted. SetRenderTarget(null) at the end restores the back buffer.
        /// </summary>
        public static Texture2D CreateTexture(Color[][] colors)
        {
            PresentationParameters parameters = GFXDevice.PresentationParameters;
            int width = 256;
            int height = 256;
            Texture2D texture = CreateTexture(new Color(255, 255, 255));
            // The render target copies the back buffer's surface, depth and multisample formats.
            SurfaceFormat format = parameters.BackBufferFormat;

            renderTarget = new RenderTarget2D(GFXDevice, width, height, 
                false, format, parameters.DepthStencilFormat, 
                parameters.MultiSampleCount, RenderTargetUsage.DiscardContents);

            GFXDevice.SetRenderTarget(renderTarget);

            SpriteBatch batch = new SpriteBatch(GFXDevice);
            batch.Begin(SpriteSortMode.Immediate, BlendState.Opaque);

            for (int j = 0; j < colors.Length; j++)
            {
                for (int k = 0; k < colors[j].Length; k++)
                {
                    batch.Draw(texture, new Rectangle(k * width / colors[j].Length,
                        j * height / colors.Length, width / colors[j].Length, height / colors.Length),
                        colors[j][k]);
                }
            }

            // Row 3 is drawn again as a 5 pixel strip starting at y 231, so colors needs at least
            // four rows.
            for (int k = 0; k < colors[3].Length; k++)
            {
                batch.Draw(texture, new Rectangle(
                    k * width / colors[3].Length, 255-24, width / colors[3].Length, 5 ), colors[ 3 ][ k ] );
            }

            batch.End();
            batch.Dispose();

            GFXDevice.SetRenderTarget(null);
            m_TeamColors = colors;
            return renderTarget;
        }

        public static Texture2D CreateTexture(Color color)
        {
            Debug.ErrorHandler.Error("not impletmented");
            return null;
        }

        /// <summary>
        /// Takes the axis-aligned box around the named mesh's vertices. Center is the box's
        /// midpoint and Radius is the larger half-extent in X or Z, ignoring Y. For min (-2, 0, -1)
        /// and max (4, 3, 5) the centre is (1, 1.5, 2) and the radius is 3. An empty vertex list
        /// makes vertices[0] throw.
        /// </summary>
        public static void Extract2DBoundingRadius(Model model, string modelMeshName, out float Radius, out Vector3 Center)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<TriangleVertexIndices> indicies = new List<TriangleVertexIndices>();

            ExtractData(model, modelMeshName, vertices, indicies, true);

            Vector3 max = vertices[0];
            Vector3 min = vertices[0];

            foreach (Vector3 v in vertices)
            {
                max = Vector3.Max(v, max);
                min = Vector3.Min(v, min);
            }
            Center = (max + min) / 2;
            max -= Center;

            Radius = Math.Max(max.X, max.Z);
        }

        /// <summary>
        /// Indices of the three vertices of one triangle.
        /// </summary>
        public struct TriangleVertexIndices 
        { 
            public int I0; 
            public int I1; 
            public int I2; 
        }


        public static void ExtractData(Model mdl
            , string modelMeshName
            , List<Vector3> vtcs
            , List<TriangleVertexIndices> idcs
            , bool includeNoncoll
            )
        {
            Matrix worldTransform = Matrix.Identity;
            foreach (ModelMesh mm in mdl.Meshes)
            {
                // Names are compared without regard to case, and every matching mesh appends to
                // the same lists using its own absolute transform.
                if (mm.Name.ToLower() != modelMeshName.ToLower()) continue;
                worldTransform = GetAbsoluteTransform(mm.ParentBone);
                ExtractModelMeshData(mm, ref worldTransform, vtcs, idcs, "Collision Model", includeNoncoll);
            }
        }


        /// <summary>
        /// Recursively multiplies the bone's transform by its parent's absolute transform up to the
        /// root, whose null parent yields Identity. With XNA row vectors, the child's local
        /// transform is applied first.
        /// </summary>
        public static Matrix GetAbsoluteTransform(ModelBone bone)
        {
            if (bone == null)
                return Matrix.Identity;
            return bone.Transform * GetAbsoluteTransform(bone.Parent);
        }


        public static void ExtractModelMeshData(ModelMesh mm
            , ref Matrix xform, List<Vector3> vertices, List<TriangleVertexIndices> indices
            , string name
            , bool includeNoncoll
            )
        {
            foreach (ModelMeshPart mmp in mm.MeshParts)
            {
                if (!includeNoncoll)
                {
                    // A part is skipped only when its technique has a collide annotation set to
                    // false; parts without the annotation are kept.
                    EffectAnnotation ea = mmp.Effect.CurrentTechnique.Annotations["collide"];
                    if (ea != null && !ea.GetValueBoolean())
                    {
                        Console.WriteLine("Ignoring model mesh part {0}:{1} because it's set to not collide.", name, mm.Name);
                        continue;
                    }
                }
                ExtractModelMeshPartData(mm, mmp, ref xform, vertices, indices, name);
            }
        }


        public static void ExtractModelMeshPartData(ModelMesh mm, ModelMeshPart mmp
            , ref Matrix xform
            , List<Vector3> vertices
            , List<TriangleVertexIndices> indices
            , string name
            )
        {
            Debug.ErrorHandler.Error( "Not upgraded" );
        }
    }
}
