/*
 * Draws the stadium crowd as textured quads that are built once from seat positions and then
 * redrawn every frame from offscreen renders. Init creates five fan models and two bench players,
 * each with its own render target. It also appends eighteen bench seats to the caller's lists, and
 * InitVertices mirrors the seats across the field, sorts them and packs them into one vertex
 * buffer per view. Each frame, Update animates the fans, DrawRenderTargets renders the models into
 * their targets, and Draw and DrawBenchPlayers draw the buffered quads using those targets as
 * textures. All state is static, so Init has to run before any other call.
 */
using System;
using System.Collections.Generic;
using PRIRATIX.Debug;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    /// <summary>
    /// Controls the drawing of the billboard-crowd.
    /// </summary>
    class BillboardManager
    {
        public const int NUM_FAN_MODELS = 5;
        /// <summary>
        /// NUM_VIEWS equals the fan model count, so a fan view index and its render target index
        /// are the same number.
        /// </summary>
        public const int NUM_VIEWS = NUM_FAN_MODELS;
        static Fan[] m_Fans = new Fan[NUM_FAN_MODELS];
        /// <summary>
        /// Indexes 0 to 4 are the 1024x512 fan targets, and indexes 5 and 6 point to the same
        /// objects as m_BenchRenderTarget, so SetTexture can reach every view through this one
        /// array.
        /// </summary>
        static RenderTarget2D[] m_RenderTarget = new RenderTarget2D[NUM_VIEWS+2];
        static BenchPlayer[] m_BenchPlayer = new BenchPlayer[2];
        static RenderTarget2D[] m_BenchRenderTarget = new RenderTarget2D[2];

        /// <summary>
        /// One static buffer per view, filled by InitVertices with six vertices per seat.
        /// </summary>
        static VertexBuffer[] m_VertexBuffer = new VertexBuffer[NUM_VIEWS + 2];
        public const int TEXTURE_SIZE_Y = 512;
        public const int TEXTURE_SIZE_X = 1024;
        private const int NUM_TRIANGLES_PER_BILLBOARD = 2;
        private const int NUM_VERTICES_PER_BILLBOARD = 3 * NUM_TRIANGLES_PER_BILLBOARD;
        /// <summary>
        /// InitVertices overwrites this for each view in turn, so it ends up holding the seat count
        /// of view 6.
        /// </summary>
        static int numBillboards = 1;
        /// <summary>
        /// The single instance returned by Get; all of the class's data lives in static fields.
        /// </summary>
        static BillboardManager m_Inst = new BillboardManager();
        static SpriteBatch sb;
        static EffectParameter m_TextureParameter;
        
        /// <summary>
        /// This is a value type, so each Billboards.Add in InitVertices stores a copy, and later
        /// edits to the local b do not change seats already added.
        /// </summary>
        struct Billboard
        {
            public Vector3 Position;
            public string Name;
            public float Dist;
        }
        /// <summary>
        /// Stays null until InitVertices loads it, so Draw, DrawBenchPlayers and SetShirtColors
        /// depend on Init having run.
        /// </summary>
        static Effect m_Effect = null;
        /// <summary>
        /// Both argument lists are modified, since m is the same list object as positions. names
        /// needs at least one entry per position, because InitVertices reads the two lists in
        /// parallel.
        /// </summary>
        public static void Init(List<Matrix> positions, List<string> names)
        {
            for (int i = 0; i < m_Fans.Length; ++i)
            {
                m_Fans[i] = new Fan();
                m_Fans[i].Init();
            }
            for (int i = 0; i < m_BenchPlayer.Length; ++i)
            {
                m_BenchPlayer[i] = new BenchPlayer();
                m_BenchPlayer[i].Init();
            }

            PresentationParameters pp = Graphics.GFXDevice.PresentationParameters;
            for (int i = 0; i < NUM_FAN_MODELS; ++i )
                m_RenderTarget[i] = new RenderTarget2D(Graphics.GFXDevice, TEXTURE_SIZE_X, TEXTURE_SIZE_Y, true, pp.BackBufferFormat, pp.DepthStencilFormat);
            sb = new SpriteBatch(Graphics.GFXDevice);

            // The bench targets are 256x256 and are also stored at view indexes 5 and 6 of
            // m_RenderTarget.
            for (int i = 0; i < 2; ++i)
            {
                m_BenchRenderTarget[i] = new RenderTarget2D(Graphics.GFXDevice, 256, 256, true, pp.BackBufferFormat, pp.DepthStencilFormat);
                m_RenderTarget[NUM_FAN_MODELS + i] = m_BenchRenderTarget[i];
            }

            //Add bench players.
            List<Matrix> m = positions;
            // Each bench has nine seats 0.9 apart along Z at x = -14.5, y = 1.25: the first bench
            // runs from z = -2.9 to -10.1, and the second mirrors it from 2.9 to 10.1.
            for (int i = 1; i < 10; ++i)
            {
                m.Add(Matrix.CreateTranslation(new Vector3(-14.5f, 1.25f, -2.0f - i * 0.9f)));
                names.Add("benchplayer1");
            }
            for (int i = 1; i < 10; ++i)
            {
                m.Add(Matrix.CreateTranslation(new Vector3(-14.5f, 1.25f, 2.0f + i * 0.9f)));
                names.Add("benchplayer2");
            }

            InitVertices(m, names);
        }

        public static void Update()
        {
            foreach (Fan fan in m_Fans)
                fan.Update();
        }

        /// <summary>
        /// Each fan target is cleared to transparent and then receives all five fans drawn for that
        /// view index, and each bench target receives one bench player. Draw and DrawBenchPlayers
        /// sample these targets, so this has to run before them to refresh the textures.
        /// </summary>
        public static void DrawRenderTargets()
        {
            PRIRATIX.Graphics.GFXDevice.BlendState = BlendState.Opaque;
            for (int i = 0; i < NUM_FAN_MODELS; ++i)
            {
                PRIRATIX.Graphics.GFXDevice.SetRenderTarget(m_RenderTarget[i]);
                PRIRATIX.Graphics.GFXDevice.Clear(Color.Transparent);

                int index = 0;
                foreach (var fan in m_Fans)
                {
                    fan.Draw(i, index);
                    ++index;
                }
            }
            // Bench players are drawn with non-premultiplied alpha blending, while the fans use
            // opaque blending.
            PRIRATIX.Graphics.GFXDevice.BlendState = BlendState.NonPremultiplied;
            for (int i = 0; i < 2; ++i)//Bench players. 
            {
                PRIRATIX.Graphics.GFXDevice.SetRenderTarget(m_BenchRenderTarget[i]);
                PRIRATIX.Graphics.GFXDevice.Clear(Color.Transparent);
                m_BenchPlayer[i].Draw((1-i) * 6+1);
            }
            PRIRATIX.Graphics.GFXDevice.BlendState = BlendState.Opaque;
            // Switching back to the back buffer sends later draws to the screen and lets the
            // targets be bound as textures.
            PRIRATIX.Graphics.GFXDevice.SetRenderTarget(null);
        }
        public static void DrawBenchPlayers()
        {
            GraphicsDevice device = PRIRATIX.Graphics.GFXDevice;
            // DepthRead tests against existing depth but writes none, so quads in the same buffer
            // never hide one another by depth; the later-drawn triangle covers the earlier one,
            // and the sort in InitVertices sets that order.
            device.DepthStencilState = DepthStencilState.DepthRead;
            // Covers only views 5 and 6, the two benches.
            for (int fanModelIndex = NUM_FAN_MODELS; fanModelIndex < NUM_VIEWS + 2; ++fanModelIndex)
            {
                SetTexture(fanModelIndex);
                device.SetVertexBuffer(m_VertexBuffer[fanModelIndex]);

                m_Effect.CurrentTechnique.Passes[0].Apply();
                // VertexCount / 3 gives the triangle count: nine bench seats make 54 vertices,
                // which is 18 triangles.
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, m_VertexBuffer[fanModelIndex].VertexCount / 3);

            }
            // Restores the default depth state so that later scene draws write depth again.
            device.DepthStencilState = DepthStencilState.Default;
        }
        public static void Draw()
        {
            GraphicsDevice device = PRIRATIX.Graphics.GFXDevice;
            device.DepthStencilState = DepthStencilState.DepthRead;
            // Covers the fan views 0 to 4, with the same steps as DrawBenchPlayers.
            for (int fanModelIndex = 0; fanModelIndex < NUM_FAN_MODELS; ++fanModelIndex)
            {
                SetTexture(fanModelIndex);
                device.SetVertexBuffer(m_VertexBuffer[fanModelIndex]);

                m_Effect.CurrentTechnique.Passes[0].Apply();
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, m_VertexBuffer[fanModelIndex].VertexCount / 3);

            }
            device.DepthStencilState = DepthStencilState.Default;
        }

        public static BillboardManager Get()
        {
            return m_Inst;
        }

        
        /// <summary>
        /// Returns U = 1 - num/5 with V = 0, so slots 0 to 4 give right edges at 1.0, 0.8, 0.6, 0.4
        /// and 0.2, each one fifth of the texture width apart.
        /// </summary>
        public static Vector2 GetTexCoordSlot(int num)
        {
            return new Vector2(1.0f-(num/(float)NUM_FAN_MODELS), 0.0f);
        }

        /// <summary>
        /// Fills the effect's 55-entry ShirtColor array. Entries 0 to 35 get the home club's first
        /// color, 36 to 44 its second color, and 45 to 54 random colors with each channel from
        /// RandomFloat(0, 1). Needs m_Effect from Init.
        /// </summary>
        public static void SetShirtColors()
        {
            Vector3[] shirtColors = new Vector3[45 + 10];
            for (int i = 0; i < 45 + 10; ++i)
            {
                if (i < 45)
                {//Players.
                    if (i < 36)
                    {//most players wear home color.
                        shirtColors[i] = MatchState.HomeClub.HomeColor1.ToVector3();
                    }
                    else
                    {
                        shirtColors[i] = MatchState.HomeClub.HomeColor2.ToVector3();
                    }
                }
                else
                {
                    shirtColors[i] = new Vector3(PRIRATIXMath.RandomFloat(0, 1), PRIRATIXMath.RandomFloat(0, 1), PRIRATIXMath.RandomFloat(0, 1));
                }
            }
            m_Effect.Parameters["ShirtColor"].SetValue(shirtColors);
            Scene.NeedHomeFieldLogo = true;
        }

        /// <summary>
        /// Works in four stages: expand each named seat into mirrored copies, sort all seats by
        /// height and depth, assign them to views by name, and emit two triangles per seat. The
        /// effect and PantColor are set up even when there are no seats.
        /// </summary>
        private static void InitVertices(List<Matrix> listPos, List<string> names)
        {
            int numPositions = listPos.Count;
        
            numBillboards = numPositions;

            var Billboards = new List<Billboard>();
            int i = 0;
            for (i = 0; i < listPos.Count; ++i)
            {
                Billboard b = new Billboard();
                b.Name = names[i];
                b.Position = listPos[i].Translation;
                Billboards.Add(b);

                // Each block below edits b and adds copies, and later blocks test the
                // already-edited b. A corner seat at (x, z) yields four entries: the original and
                // (x, -z) under its own name, then (-x, -z) and (-x, z) renamed cor2ner.
                if (b.Name.Contains("corner"))
                {
                    b.Position.Z *= -1;
                    Billboards.Add(b);
                    b.Position.X *= -1;
                    b.Name = "cor2ner";
                    Billboards.Add(b);
                    b.Position.Z *= -1;
                    Billboards.Add(b);
                }
                // A name containing an x, other than an extra, adds (-x, z) under its own name,
                // and (x, -z) and (-x, -z) as end2line.
                if (b.Name.Contains("x") && (!b.Name.Contains("extra")))                
                {
                    b.Position.X *= -1;
                    Billboards.Add(b);
                    b.Position.Z *= -1;
                    b.Position.X *= -1;
                    b.Name = "end2line";
                    Billboards.Add(b);
                    b.Position.X *= -1;
                    Billboards.Add(b);
                }
                // An endline seat gets one mirror across Z, renamed end2line, so (3, 20) also adds
                // (3, -20).
                if (b.Name.Contains("endline"))
                {
                    b.Position.Z *= -1;
                    b.Name = "end2line";
                    Billboards.Add(b);
                }
                // A sideline seat yields (x, -z) as sideline, and (-x, z) and (-x, -z) as
                // side2line.
                if (b.Name.Contains("sideline"))
                {
                    b.Position.Z *= -1;
                    Billboards.Add(b);
                    b.Position.Z *= -1;
                    b.Position.X *= -1;
                    b.Name = "side2line";
                    Billboards.Add(b);
                    b.Position.Z *= -1;
                    Billboards.Add(b);
                }
                if (b.Name.Contains("extra"))
                {
                    b.Position.Z *= -1;
                    Billboards.Add(b);
                }
            }

            Vector3 dummy = Vector3.Zero;
            
            for (i = 0; i < Billboards.Count; ++i )
            {
                var b = Billboards[i];
                // Stores ProjectPointOnLine's result against the line through z = 25.1 and z =
                // -24.98 on the field's centre axis.
                b.Dist = PRIRATIXMath.ProjectPointOnLine(b.Position,
                    new Vector3(0, 0, 25.100f), new Vector3(0, 0, -24.980f), out dummy);
                Billboards[i] = b;
            }
            // Ensure we sort the y distances 
            Billboards.Sort(
                (m1, m2) =>
                {   
                    // Seats whose heights differ by less than 0.2 are ordered by ascending Z;
                    // otherwise the higher seat comes first. For example, Y 6.0 sorts before Y
                    // 3.0, while Y 3.0 and 3.1 are compared by Z.
                    if (Math.Abs(m1.Position.Y - m2.Position.Y) < 0.2f) 
                        //Sort on z, if more or less the same height.
                        return m1.Position.Z.CompareTo(m2.Position.Z);
                    else
                        return -m1.Position.Y.CompareTo(m2.Position.Y);
                } );

            // The texture parameter is cached once so that SetTexture does not look it up by name
            // on every draw.
            m_Effect = ContentCacher.GetEffect("Shaders/Billboards");
            EffectPool.RegisterCommonVariables(m_Effect);
            m_TextureParameter = m_Effect.Parameters["Texture"];
            
            // PantColor also gets 55 entries: the first 10 are random with each channel divided by
            // 3, so between 0 and 1/3, and the other 45 stay zero.
            var shirtColors = new Vector3[45 + 10];
            for (i = 0; i < 10; ++i)//Bench players.
            {
                shirtColors[i] = new Vector3(PRIRATIXMath.RandomFloat(0, 1), PRIRATIXMath.RandomFloat(0, 1), PRIRATIXMath.RandomFloat(0, 1));
                shirtColors[i] /= 3.0f;
            }
            m_Effect.Parameters["PantColor"].SetValue(shirtColors);


            // With no seats, no vertex buffers are created and the method ends here.
            if (Billboards.Count <= 0) return;



            var verticesList = new List<Billboard>[NUM_VIEWS+2];
            
            foreach(var v in Billboards)
            {
                var b = v;
                int bufferIndex = -1;
                // Later matches override earlier ones, and the names given during mirroring send
                // copies to their own views: endline and end2line go to 2, sideline to 4, extra
                // and side2line to 0, corner to 3, cor2ner to 1, and the benches to 5 and 6.
                string k = b.Name;
                if (k.Contains("end2line"))
                    bufferIndex = 2;
                if (k.Contains("sideline"))
                    bufferIndex = 4; 
                if (k.Contains("extra"))
                    bufferIndex = 0; //0 is biggest and renders last.
                if (k.Contains("side2line"))
                    bufferIndex = 0; 
                if (k.Contains("corner"))
                    bufferIndex = 3;
                if (k.Contains("cor2ner"))
                    bufferIndex = 1;
                if (k.Contains("endline"))
                    bufferIndex = 2;
                if (k.Contains("benchplayer1"))
                    bufferIndex = 5;
                if (k.Contains("benchplayer2"))
                    bufferIndex = 6;

                Debug.ErrorHandler.Assert(bufferIndex != -1);

                if (verticesList[bufferIndex] == null)
                    verticesList[bufferIndex] = new List<Billboard>();
                // A view-0 seat at height 4 or more is dropped when RandomInt(0, 100) returns 95
                // or more, thinning about one in twenty of those upper seats.
                if (!(PRIRATIXMath.RandomInt(0, 100) >= 95 && bufferIndex == 0 && b.Position.Y >= 4))
                    verticesList[bufferIndex].Add(b);
            }

            for (int k = 0; k < NUM_VIEWS + 2; ++k)
            {
                Billboards = verticesList[k];

                numBillboards = Billboards.Count;
                Vector2 textureCoordinateTopLeft = new Vector2(1.0f, 1.0f);
                Vector2 textureCoordinateTopRight = new Vector2(0.0f, 1.0f);
                Vector2 textureCoordinateBottomLeft = new Vector2(1.0f, 0.0f);
                Vector2 textureCoordinateBottomRight = new Vector2(0.0f, 0.0f);

                // Corner offsets of the quad, stored in each vertex's Normal field while Position
                // holds the seat centre. X is ±0.670, and Y is 0 or 4 for fans and 0 or 2 for
                // benches.
                Vector3 upperRight = new Vector3(-0.670f, 0f, 0);
                Vector3 lowerRight = new Vector3(0.670f, 0f, 0);
                Vector3 upperLeft = new Vector3(-0.670f, 4f, 0);
                Vector3 lowerLeft = new Vector3(0.670f, 4f, 0);
                VertexPositionNormalTexture[] vertices = new VertexPositionNormalTexture[Billboards.Count * 2 * 3];

                

                int indx = 0;

                for (i = 0; i < Billboards.Count; ++i)
                {

                    Vector3 pos = Billboards[i].Position;

                    // Fans are jittered by up to 0.1 on every axis, and bench seats by less and
                    // not at all along Z, so they stay in their rows.
                    if (k < NUM_FAN_MODELS)
                        pos += new Vector3(PRIRATIXMath.RandomFloat(-0.100f, 0.100f), PRIRATIXMath.RandomFloat(-0.100f, 0.100f), PRIRATIXMath.RandomFloat(-0.100f, 0.100f));
                    else
                        pos += new Vector3(PRIRATIXMath.RandomFloat(-0.04f, 0.04f), PRIRATIXMath.RandomFloat(-0.03f, 0.03f), 0f);

                    pos += Vector3.Down;

                    textureCoordinateBottomRight = new Vector2(1.0f, 0.0f);
                    textureCoordinateTopRight = new Vector2(0.0f, 1.0f);
                    // A fan quad samples a full-height strip 0.2 wide: for slot 1, bottom-right is
                    // (0.8, 0) and top-right (0.6, 1), so U spans 0.6 to 0.8.
                    textureCoordinateBottomRight = GetTexCoordSlot(PRIRATIXMath.RandomInt(0, 4)); //Every texture is a little bit different.
                    float textureHeightFactor = 0.20f;
                    textureCoordinateTopRight.X = textureCoordinateBottomRight.X-textureHeightFactor;
                    textureCoordinateTopRight.Y = textureCoordinateBottomRight.Y + 1;
                     
                    // Bench quads span the whole texture, U and V from 0 to 1.
                    if (k >= NUM_FAN_MODELS)
                    {
                        textureCoordinateBottomRight = new Vector2(1.0f, 0.0f);
                        textureCoordinateTopRight = new Vector2(0.0f, 1.0f);
                        
                        upperLeft.Y = 2;
                        lowerLeft.Y = 2;
                    }
                    // The other two corners take U and V from those two; in the slot 1 example,
                    // bottom-left is (0.6, 0) and top-left (0.8, 1).
                    textureCoordinateBottomLeft.X = textureCoordinateTopRight.X;
                    textureCoordinateBottomLeft.Y = textureCoordinateBottomRight.Y;
                    textureCoordinateTopLeft.X = textureCoordinateBottomRight.X;
                    textureCoordinateTopLeft.Y = textureCoordinateTopRight.Y;


                    // A single random value from 0 to 1 per seat goes into the Z of all four
                    // offsets.
                    float rnd = PRIRATIXMath.RandomFloat(0.0f, 1.0f);
                    upperRight.Z = rnd;
                    lowerLeft.Z = rnd;
                    upperLeft.Z = rnd;
                    lowerRight.Z = rnd;


                    // The two triangles share the diagonal between the offset (-0.670, 0) and the
                    // offset (0.670, 4). Offsets with Y = 0 take V = 1, and those with Y = 4 (or
                    // 2) take V = 0.
                    vertices[indx++] = new VertexPositionNormalTexture(pos, upperRight, textureCoordinateTopLeft);
                    vertices[indx++] = new VertexPositionNormalTexture(pos, lowerRight, textureCoordinateTopRight);
                    vertices[indx++] = new VertexPositionNormalTexture(pos, lowerLeft, textureCoordinateBottomLeft);
                    vertices[indx++] = new VertexPositionNormalTexture(pos, lowerLeft, textureCoordinateBottomLeft);
                    vertices[indx++] = new VertexPositionNormalTexture(pos, upperLeft, textureCoordinateBottomRight);
                    vertices[indx++] = new VertexPositionNormalTexture(pos, upperRight, textureCoordinateTopLeft);
                }
                m_VertexBuffer[k] = new VertexBuffer(Graphics.GFXDevice, typeof(VertexPositionNormalTexture), vertices.Length, BufferUsage.None);
                m_VertexBuffer[k].SetData(vertices);
            }
        }

        /// <summary>
        /// Binds the render target of the given view to the effect's Texture parameter; indexes 5
        /// and 6 reach the bench targets through the shared array.
        /// </summary>
        private static void SetTexture(int fanModelIndex)
        {
            m_TextureParameter.SetValue(m_RenderTarget[fanModelIndex]);
        }
    }
}
