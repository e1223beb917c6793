/*
 * Expanding, fading glow sphere. Restart sets full alpha and a tiny scale, and Update grows the
 * scale and lowers alpha at tweakable rates. Draw writes the world and alpha shader parameters and
 * draws the first mesh. Alpha starts at its default of 0, so nothing shows before Restart or after
 * alpha reaches zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    class GlowBall
    {
        public float Scale;
        public Vector3 Position;
        public float Alpha;


        public GlowBall()
        {
            // Field initializers run before this body, so m_Model is already loaded here.
            Effect e = m_Model.Meshes[0].Effects[0];
            m_WorldParameter = e.Parameters["mWorld"];
            m_AlphaParameter = e.Parameters["Alpha"];
        }

        public void Restart()
        {
            Alpha = 1;
            Scale = 0.01f;
        }

        public void Update()
        {
            if (Alpha <= 0)
                return;
            
            float scaleSpeed = Tweaker.UpdateValue("glowball", "scaleSpeed", 2.0f);
            float alphaSpeed = Tweaker.UpdateValue("glowball", "alphaSpeed", 1.9f);

            // With the default rates, alpha falls from 1 to 0 in about 0.53, while the scale grows
            // to about 1.06.
            Scale += scaleSpeed * MainGame.ElapsedTime;
            Alpha -= MainGame.ElapsedTime * alphaSpeed;
        }

        public void Draw() {
            if(Alpha <= 0)
                return;
            
            m_WorldParameter.SetValue(Matrix.CreateScale(Scale) * Matrix.CreateTranslation(Position));
            float rAlpha = Tweaker.UpdateValue("glowball", "globAlpha", 1.0f);
            m_AlphaParameter.SetValue(Alpha * rAlpha);


            Graphics.DrawSimpleModel(m_Model.Meshes[0]);
        }

        Model m_Model = ContentCacher.GetModel("Particles/glowBall");
        EffectParameter m_WorldParameter;
        EffectParameter m_AlphaParameter;
    }
}
