using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace PRIRATIX
{
    public class PostProcessor
    {

        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }

        private SpriteBatch spriteBatch;

        Effect bloomExtractEffect;
        Effect bloomCombineEffect;
        Effect gaussianBlurEffect;
        
        

        RenderTarget2D renderTarget1;
        RenderTarget2D renderTarget2;

        //Cached access to sample weights and offsets for gaussian blur shader
        private EffectParameter m_weightsParameter;
        private EffectParameter m_offsetsParameter;
        private float[] m_sampleWeights;
        private Vector2[] m_sampleOffsets;
        private int m_sampleCount;
        private float m_TransitionScalar;


        // Choose what display settings the bloom should use.
        private BloomSettings settings = BloomSettings.PresetSettings[5];

        public BloomSettings BloomSettings
        {
            get { return settings; }
            set { settings = value; }
        }
        private IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;
        public IntermediateBuffer ShowBuffer
        {
            get { return showBuffer; }
            set { showBuffer = value; }
        }
        GraphicsDevice GraphicsDevice
        {
            get { return Graphics.GFXDevice; }
        }




        public void LoadContent()
        {
            

           spriteBatch = new SpriteBatch(GraphicsDevice);

            bloomExtractEffect=ContentCacher.GetEffect("Shaders/BloomExtract");
            bloomCombineEffect=ContentCacher.GetEffect("Shaders/BloomCombine");
            gaussianBlurEffect=ContentCacher.GetEffect("Shaders/GaussianBlur");

            // Look up the resolution and format of our main backbuffer.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;

            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            SurfaceFormat format = pp.BackBufferFormat;

            // Look up the bloom shader parameters.
            m_weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            m_offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            m_sampleCount = m_weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            m_sampleWeights = new float[m_sampleCount];
            m_sampleOffsets = new Vector2[m_sampleCount];

            int rt_w = width / 2;
            int rt_h = height / 2;
         
        }

        public void UnloadContent()
        {

        }

        public void TransitionEffect()
        {
            //Start the transition off to indicate the transition should happen
            m_TransitionScalar = 1f;

        }
        public void Draw()
        {
            
        }
        public void DrawFullscreenQuad(Texture2D texture,Effect effect)
        {
        }
        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                        Effect effect, IntermediateBuffer currentBuffer)
        {
        }

        void DrawFullscreenQuad(Texture2D texture, int width, int height,
                                        Effect effect, IntermediateBuffer currentBuffer)
        {
        }
        /// <summary>
        /// Computes sample weightings and texture coordinate offsets
        /// for one pass of a separable gaussian blur filter.
        /// </summary>   
        void SetBlurEffectParameters(float dx, float dy)
        {
            // The first sample always has a zero offset.
            m_sampleWeights[0] = ComputeGaussian(0);
            m_sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = m_sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < m_sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                m_sampleWeights[i * 2 + 1] = weight;
                m_sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 offset = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                m_sampleOffsets[i * 2 + 1] = offset;
                m_sampleOffsets[i * 2 + 2] = -offset;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < m_sampleWeights.Length; i++)
            {
                m_sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            m_weightsParameter.SetValue(m_sampleWeights);
            m_offsetsParameter.SetValue(m_sampleOffsets);
        }


        /// <summary>
        /// Evaluates a single point on the gaussian falloff curve.
        /// Used for setting up the blur filter weightings.
        /// </summary>
        float ComputeGaussian(float n)
        {
            float theta = BloomSettings.BlurAmount;
            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }



    }
}
