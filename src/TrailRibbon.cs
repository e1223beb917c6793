/*
 * Keeps a fixed chain of 15 segments, each a top and a bottom point, and draws them as a fading
 * triangle strip. Add stores the newest points. Update, once per frame, recycles the oldest
 * segment to the front with those points while shrinking the rest toward their centers, so older
 * parts of the trail narrow. Draw calls CalcVertices, which fits one curve through the top points
 * and one through the bottom points and adds two in-between samples per segment. TurnOff fades the
 * whole ribbon out; TurnOn resets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    // A fading ribbon trail drawn behind a moving object
    public class TrailRibbon
    {
        // default values
        const float DefaultRadius = 1f;
        const int RibbonLength = 15;

        /// <summary>
        /// Given to the shared effect only when the first ribbon creates it.
        /// </summary>
        Texture2D m_Texture = ContentCacher.GetTexture("Particles/trailRibbonFire");

        bool m_TurningOff;

        VertexDeclaration m_VertexDeclaration;

        /// <summary>
        /// Multiplies every vertex alpha. It falls from 1 to 0 after TurnOff, and IsDone reports
        /// when it reaches 0.
        /// </summary>
        float m_TurnOffAlpha = 1.0f;

        /// <summary>
        /// Shared by all ribbons and loaded once, by the first constructor.
        /// </summary>
        static Effect m_Effect;

        /// <summary>
        /// Counts Add calls since the last TurnOn; actualNumRibbons caps it at RibbonLength, so a
        /// new trail grows to full length over its first calls.
        /// </summary>
        int usedRibbons;
        /*********************************************/
        // One segment of the ribbon: a top and a bottom point.
        class RibbonSegment
        {
            public Vector3 TopPoint;
            public Vector3 BottomPoint;

            public RibbonSegment(Vector3 topPoint, Vector3 bottomPoint)
            {
                this.TopPoint = topPoint;
                this.BottomPoint = bottomPoint;
            }
        }

        List<RibbonSegment> segments = new List<RibbonSegment>(RibbonLength);

        Vector3 TopPoint;
        Vector3 BottomPoint;

        Color startColor = Color.White;
        Color endColor = Color.Transparent;

        /// <summary>
        /// Six vertices per segment: its own top and bottom, plus curve samples a third and two
        /// thirds of the way on.
        /// </summary>
        VertexPositionColor[] vertices;

        TrailCurve3D m_InterpolatorTop = new TrailCurve3D();
        TrailCurve3D m_InterpolatorBottom = new TrailCurve3D();

        public TrailRibbon()
        {
            SetupVertices();

            if (m_Effect == null)
            {
                m_Effect = ContentCacher.GetEffect("Shaders/TrailRibbon");
               
                // set some constant state for the shader
                m_Effect.Parameters["Texture"].SetValue(m_Texture);
                EffectPool.RegisterCommonVariables(m_Effect);
            }

            m_TurnOffAlpha = 1.0f;
            usedRibbons = 1; // start out with 1 ribbon
        }

        public static void Init()
        {
            TrailCurve3D.Init();
        }

        // turn it on when ball goes on
        public void Add(Vector3 topPos, Vector3 bottomPos)
        {
            // Ignored while fading out, so the fading trail keeps its last points.
            if (m_TurningOff)
                return;

            TopPoint = topPos;
            BottomPoint = bottomPos;

            usedRibbons++;
        }

        // turn it off when the ball goes off
        public void TurnOff()
        {
            m_TurningOff = true;
        }

        // turn on again when ball reappears
        public void TurnOn()
        {
            m_TurningOff = false;
            m_TurnOffAlpha = 1.0f;
            usedRibbons = 0;
        }

        // advance the ribbon every frame
        public void Update()
        {
            if (MainGame.ElapsedTime <= 0f)
                return;

            if (segments.Count == 0)
                return;

            if (m_TurningOff)
            {
                // At a rate of 2 per unit of ElapsedTime, the fade takes half a unit; with
                // ElapsedTime 0.016 per update that is about 32 updates.
                m_TurnOffAlpha = Math.Max(
                    m_TurnOffAlpha - 2f * MainGame.ElapsedTime, 0f);
            }

            if (m_TurnOffAlpha <= 0f)
                return;

            // segments always holds RibbonLength entries, so the last index is the oldest segment,
            // which is reused instead of allocating a new one.
            RibbonSegment topSeg = segments[RibbonLength - 1];
            segments.RemoveAt(RibbonLength - 1);

            // only at the front, add new segment
            topSeg.TopPoint = TopPoint;
            topSeg.BottomPoint = BottomPoint;

            // shrink all other segments by some amount toward center
            foreach (RibbonSegment seg in segments)
            {
                Vector3 center = 0.5f * (seg.TopPoint + seg.BottomPoint);
                // Each update keeps 95% of every older segment's height; after 10 updates about
                // 0.95^10 ≈ 0.60 remains.
                const float shrinkFactor = 0.95f;

                seg.TopPoint = shrinkFactor * (seg.TopPoint - center) + center;
                seg.BottomPoint = shrinkFactor * (seg.BottomPoint - center) + center;
            }

            // move the top segment to head of list
            segments.Insert(0, topSeg);
        }

        public bool IsDone()
        {
            return m_TurnOffAlpha <= 0f;
        }

        /// <summary>
        /// Number of segments drawn, which grows with each Add up to RibbonLength.
        /// </summary>
        int actualNumRibbons { get { return Math.Min(RibbonLength, usedRibbons); } }

        // draw the ribbon
        public void Draw()
        {
            if (GameRecorder.IsPlayingBack)
                return;

            if (GamePlay.Get().FaceOffMode)
                return;

            if (segments.Count == 0)
                return;

            if (m_TurnOffAlpha <= 0f)
                return;

            if (actualNumRibbons <= 0)
                return;

            CalcVertices();

            m_Effect.CurrentTechnique = m_Effect.Techniques["RibbonShader"];

            EffectPass pass = m_Effect.CurrentTechnique.Passes[0];

            pass.Apply();

            // A strip of n vertices makes n - 2 triangles, so this draws the first
            // actualNumRibbons * 6 vertices: 4 triangles for one segment and 88 for all 15.
            Graphics.GFXDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, vertices, 0, actualNumRibbons * 6 - 2);
        }

        // calculate the points that make up the ribbon
        private void SetupVertices()
        {
            // right is -y
            Vector3 right = new Vector3(0, -1, 0);

            vertices = new VertexPositionColor[2 * 3 * RibbonLength];

            for (int i = 0; i < RibbonLength; i++)
            {
                float timeBack = 1f - (float)(i + 1) / RibbonLength;
                // TopPoint and BottomPoint are still at their default zero here, so every segment
                // starts at the origin until Update feeds in real points.
                RibbonSegment ribbonSegment = new RibbonSegment(TopPoint, BottomPoint);
                segments.Add(ribbonSegment);
            }

            CalcVertices();
        }

        private void CalcVertices()
        {
            // right is -y
            Vector3 right = new Vector3(0, -1, 0);

            int offset = 0;
            int segmentCount = 1;

            Color bottomColor = new Color(255, 255, 0);
            Color topColor = new Color(255, 255, 0);

            float alphaRed = 0.5f;
            float alphaBlack = 0.0f;

            m_InterpolatorTop.Clear();
            m_InterpolatorBottom.Clear();

            float count0 = 0f;

            foreach (RibbonSegment ringSegment in segments)
            {
                // Points are keyed by segment index from 0, newest first, so a parameter of count
                // + 0.33 lies between this segment's key and the next one.
                m_InterpolatorTop.AddPoint(ringSegment.TopPoint, count0);
                m_InterpolatorBottom.AddPoint(ringSegment.BottomPoint, count0);
                count0++;
            }

            m_InterpolatorTop.SetTangents();
            m_InterpolatorBottom.SetTangents();

            float count = 0f;

            int numRibbons = actualNumRibbons;

            foreach (RibbonSegment ringSegment in segments)
            {
                // Alpha fades from newest to oldest. With 15 segments in use, the first gets
                // timeFrac 14/15 and alpha about 0.47, and the last gets 0, before scaling by
                // m_TurnOffAlpha.
                float timeFrac = 1f - 1f / numRibbons * segmentCount;

                float alpha = alphaBlack + timeFrac * (alphaRed - alphaBlack);
                alpha *= m_TurnOffAlpha;

                vertices[offset].Position = ringSegment.TopPoint;
                vertices[offset].Color = new Color(topColor.R, topColor.G, topColor.B, alpha);

                vertices[offset + 1].Position = ringSegment.BottomPoint;
                vertices[offset + 1].Color = new Color(bottomColor.R, bottomColor.G, bottomColor.B, alpha);

                    vertices[offset + 2].Position = m_InterpolatorTop.GetPointOnCurve(count + 0.33f);
                    vertices[offset + 2].Color = new Color(topColor.R, topColor.G, topColor.B, alpha);

                    vertices[offset + 3].Position = m_InterpolatorBottom.GetPointOnCurve(count + 0.33f);
                    vertices[offset + 3].Color = new Color(topColor.R, topColor.G, topColor.B, alpha);

                    vertices[offset + 4].Position = m_InterpolatorTop.GetPointOnCurve(count + 0.66f);
                    vertices[offset + 4].Color = new Color(topColor.R, topColor.G, topColor.B, alpha);

                    vertices[offset + 5].Position = m_InterpolatorBottom.GetPointOnCurve(count + 0.66f);
                    vertices[offset + 5].Color = new Color(bottomColor.R, bottomColor.G, bottomColor.B, alpha);

                offset += 6;
                segmentCount++;
                count++;
            }
        }
        /*********************************************/
    }

}
