/*
 * Holds the shadow light's matrices and related effect parameters. GamePlay.Draw calls
 * CreateLightViewProjectionMatrix first each frame to rebuild the light matrices from the scene's
 * light position. SetMatrix then pushes the combined matrix into LightViewProjParameter whenever a
 * parameter has been assigned. Init needs an existing graphics device, because it creates a
 * SpriteBatch on it and loads the caster shader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    class ShadowMapper
    {
        static float Width = 25;
        static float Height = 25;
        static float zNear = 1.0f;
        static float zFar = 100.0f;

        static Vector3 LightPos = new Vector3(25, 5, 25);

        public static RenderTarget2D ShadowRenderTarget;

        public static EffectParameter LightViewProjParameter;
        public static EffectParameter ShadowMapParameter;

        static Matrix m_LightViewMatrix;
        static Matrix m_LightProjectionMatrix;
        static Matrix m_LightViewProjectionMatrix;

        public static Matrix LightViewMatrix
        {
            get
            {
                return m_LightViewMatrix;
            }
        }

        public static Matrix LightProjectionMatrix
        {
            get
            {
                return m_LightProjectionMatrix;
            }
        }


        public static Matrix LightViewProjectionMatrix
        {
            get
            {
                return m_LightViewProjectionMatrix;
            }
        }

        static SpriteBatch spriteBatch;

        static Effect m_SimpleCasterEffect;

        public static Effect SimpleCasterEffect
        {
            get
            {
                return m_SimpleCasterEffect;
            }
        }

        public static void Init()
        {
            spriteBatch = new SpriteBatch(Graphics.GFXDevice);

            m_SimpleCasterEffect = ContentCacher.GetEffect("Shaders/SimpleShadowCaster");
        }

        public static void DrawShadowMapToScreen()
        {
        }

        public static void CreateLightViewProjectionMatrix()
        {
            // LightPos is replaced by the scene's light position on every call, so its initial
            // value is only used before the first call.
            LightPos = GamePlay.CurrentScene.LightPosition;

            // The view looks straight down from 4 units above the light. Vector3.Up is parallel to
            // that direction and cannot be the up vector, so Vector3.Right is used instead.
            m_LightViewMatrix = Matrix.CreateLookAt(LightPos + Vector3.Up*4, new Vector3(LightPos.X,0,LightPos.Z), Vector3.Right);
            // 90-degree field of view with a 16:9 aspect ratio, and near and far planes at 2 and
            // 50.
            m_LightProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.PiOver2, 16 / 9.0f, 2f, 50);

            // XNA multiplies row vectors, so view comes first and projection second.
            m_LightViewProjectionMatrix = m_LightViewMatrix * m_LightProjectionMatrix;
        }

        public static void SetMatrix()
        {
            // Nothing is set until some other code assigns LightViewProjParameter.
            if (LightViewProjParameter != null)
            {
                LightViewProjParameter.SetValue(m_LightViewProjectionMatrix);
            }
        }

        public static void SetShadowTextureParameter()
        {
        }
    }
}
