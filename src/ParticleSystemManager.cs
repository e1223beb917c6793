/*
 * Owns the static hit effects: a pool of five glow balls reused in turn and three particle systems
 * for punch sparks. Init must run before the other methods, which use the arrays and systems it
 * creates. AddPunchSpark emits a ring of sparks plus two fans of sparks on opposite sides, all
 * laid out in the main camera's view plane. Update and Draw advance and render every effect each
 * frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    public class ParticleSystemManager
    {
        static GlowBall[] m_GlowBalls = new GlowBall[5];
        /// <summary>
        /// Next glow ball to reuse; AddGlowBall cycles it 0 to 4, restarting whichever ball was
        /// placed five calls earlier.
        /// </summary>
        static int m_CurrentGlowBall = 0;

        static ParticleSystem PunchSparkDirectional,
            PunchSparkDirectionalSmall,
            PunchSparkExplosion;

        public static void Init()
        {
            for (int i = 0; i < m_GlowBalls.Length; i++)
            {
                m_GlowBalls[i] = new GlowBall();
            }

            PunchSparkDirectional = new ParticleSystem("HitDir");
            PunchSparkDirectionalSmall = new ParticleSystem("HitDirSmall");
            PunchSparkExplosion = new ParticleSystem("PunchSpark");
        }

        public static void Update()
        {
            foreach (GlowBall gb in m_GlowBalls)
            {
                gb.Update();
            }

            PunchSparkExplosion.Update();
            PunchSparkDirectional.Update();
            PunchSparkDirectionalSmall.Update();
        }

        public static void AddGlowBall(Vector3 position)
        {
            m_GlowBalls[m_CurrentGlowBall].Position = position;
            m_GlowBalls[m_CurrentGlowBall].Restart();
            m_CurrentGlowBall++;
            m_CurrentGlowBall %= m_GlowBalls.Length;
        }

        public static void AddPunchSpark(Vector3 position, Vector3 direction)
        {
            // add sparks in a ring
            for (int i = 0; i < PunchSparkExplosion.Settings.ParticlesPerSecond; i++)
            {
                // ParticlesPerSecond is used as a per-hit count here: with 8, particles are spaced
                // 45 degrees apart around a full circle.
                float angle = ((float)i / PunchSparkExplosion.Settings.ParticlesPerSecond) * MathHelper.TwoPi;

                float x = -(float)Math.Sin(angle);
                float y = (float)Math.Cos(angle);

                // The angle is mapped onto the camera's up and right axes so the ring faces the
                // viewer; each particle's rotation is a quarter turn from its direction.
                Vector3 direct = x * GamePlay.MainCamera.Up + y * GamePlay.MainCamera.Right;

                PunchSparkExplosion.AddParticle(position, direct, angle + MathHelper.PiOver2);
            }

            // add dirctional sparks
            float directionAngle = PRIRATIXMath.ConvVecHeading(new Vector3(Vector3.Dot(direction, GamePlay.MainCamera.Right), 0,
                Vector3.Dot(direction, GamePlay.MainCamera.Up))) - MathHelper.PiOver2;

            // bigger sparks
            for (int i = 0; i < PunchSparkDirectional.Settings.ParticlesPerSecond; i++)
            {
                // The hit direction was projected onto the camera's right and up axes to get a
                // screen-plane heading; each larger spark leaves within 90 degrees either side of
                // it.
                float angle = directionAngle + PRIRATIXMath.RandomFloat(-MathHelper.PiOver2, MathHelper.PiOver2);

                float x = -(float)Math.Sin(angle);
                float y = (float)Math.Cos(angle);

                Vector3 direct = x * GamePlay.MainCamera.Up + y * GamePlay.MainCamera.Right;

                PunchSparkDirectional.AddParticle(position, direct, angle + MathHelper.PiOver2);
            }

            // smaller sparks
            directionAngle += MathHelper.Pi;
            for (int i = 0; i < PunchSparkDirectionalSmall.Settings.ParticlesPerSecond; i++)
            {
                // Smaller sparks use the opposite heading (Pi was added above), so they spread on
                // the other side of the hit.
                float angle = directionAngle + PRIRATIXMath.RandomFloat(-MathHelper.PiOver2, MathHelper.PiOver2);

                float x = -(float)Math.Sin(angle);
                float y = (float)Math.Cos(angle);

                Vector3 direct = x * GamePlay.MainCamera.Up + y * GamePlay.MainCamera.Right;

                PunchSparkDirectionalSmall.AddParticle(position, direct, angle + MathHelper.PiOver2);
            }
        }

        public static void Draw()
        {
            // Counter-clockwise culling and depth testing without depth writes, so effects are
            // hidden behind solid geometry but do not hide each other.
            Graphics.GFXDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            Graphics.GFXDevice.DepthStencilState = DepthStencilState.DepthRead;

            foreach (GlowBall gb in m_GlowBalls)
            {
                gb.Draw();
            }

            // Each system gets the current camera matrices right before drawing; small sparks,
            // then large sparks, then the ring are drawn in that order.
            PunchSparkDirectionalSmall.SetCamera(GamePlay.MainCamera.ViewMatrix, GamePlay.MainCamera.ProjectionMatrix);
            PunchSparkDirectionalSmall.Draw();

            PunchSparkDirectional.SetCamera(GamePlay.MainCamera.ViewMatrix, GamePlay.MainCamera.ProjectionMatrix);
            PunchSparkDirectional.Draw();

            PunchSparkExplosion.SetCamera(GamePlay.MainCamera.ViewMatrix, GamePlay.MainCamera.ProjectionMatrix);
            PunchSparkExplosion.Draw();
        }
    }
}
