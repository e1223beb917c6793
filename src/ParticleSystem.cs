/*
 * Keeps particles as structs in one list. AddParticle randomises each new particle from the
 * settings, Update ages, moves and removes them, and Draw projects each one to the screen and
 * fades it. SetCamera must be called before Draw, or the projection uses zeroed matrices. The
 * constructor needs Graphics.GFXDevice and the texture cache to be ready.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    /// <summary>
    /// A set of particles sharing one ParticleSettings (loaded by name through the Tweaker). Each
    /// particle moves from where it was added, slows towards EndVelocity, falls with Gravity, grows
    /// from its start to its end size and fades out over Duration; Draw shows them as sprites
    /// facing the camera.
    /// </summary>
    public class ParticleSystem
    {
        struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public float Rotation;
            public float Time;
            public float Duration;
            public float StartSize;
            public float EndSize;
            public Color Color;
        }

        List<Particle> m_Particles = new List<Particle>();
        Texture2D m_Texture;
        SpriteBatch m_SpriteBatch;
        Matrix m_View, m_Projection;

        public ParticleSettings Settings { get; private set; }

        public ParticleSystem(string settingsName)
        {
            Settings = (ParticleSettings)Tweaker.LoadSettings(settingsName, typeof(ParticleSettings));
            m_Texture = ContentCacher.GetTexture(Settings.TextureName);
            m_SpriteBatch = new SpriteBatch(Graphics.GFXDevice);
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            AddParticle(position, velocity, PRIRATIXMath.RandomFloat(0, MathHelper.TwoPi));
        }

        public void AddParticle(Vector3 position, Vector3 velocity, float rotation)
        {
            // When the list is full, new particles are dropped silently.
            if (m_Particles.Count >= Settings.MaxParticles)
                return;

            Particle p = new Particle();
            p.Position = position;
            p.Velocity = velocity * Settings.EmitterVelocitySensitivity;
            p.Velocity.Y += PRIRATIXMath.RandomFloat(Settings.MinVerticalVelocity, Settings.MaxVerticalVelocity);
            // The tiny UnitX term keeps Normalize from dividing by zero when velocity is zero. The
            // horizontal kick then goes along +X instead of the emitter's direction.
            p.Velocity += Vector3.Normalize(velocity + Vector3.UnitX * 0.0001f) * PRIRATIXMath.RandomFloat(Settings.MinHorizontalVelocity, Settings.MaxHorizontalVelocity);
            p.Rotation = rotation;
            // For example, Duration 2 with DurationRandomness 0.5 gives a life of 2 to 3.
            p.Duration = Settings.Duration * (1 + PRIRATIXMath.RandomFloat(0, Settings.DurationRandomness));
            p.StartSize = PRIRATIXMath.RandomFloat(Settings.MinStartSize, Settings.MaxStartSize);
            p.EndSize = PRIRATIXMath.RandomFloat(Settings.MinEndSize, Settings.MaxEndSize);
            p.Color = Color.Lerp(Settings.MinColor, Settings.MaxColor, PRIRATIXMath.RandomFloat(0, 1));
            m_Particles.Add(p);
        }

        public void Update()
        {
            float dt = MainGame.ElapsedTime;
            // Walking backwards lets RemoveAt run without skipping the next particle.
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                // Particle is a struct, so this is a copy that must be written back at the end of
                // the loop.
                Particle p = m_Particles[i];
                p.Time += dt;
                if (p.Time >= p.Duration)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                // The speed factor runs from 1 down to EndVelocity over the particle's life. For
                // example, EndVelocity 0 at half its duration gives 0.5.
                float speed = MathHelper.Lerp(1, Settings.EndVelocity, p.Time / p.Duration);
                // Gravity is scaled by the particle's age, so its pull grows the longer the
                // particle lives.
                p.Position += (p.Velocity * speed + Settings.Gravity * p.Time) * dt;
                m_Particles[i] = p;
            }
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            m_View = view;
            m_Projection = projection;
        }

        public void Draw()
        {
            Viewport viewport = Graphics.GFXDevice.Viewport;
            Vector2 origin = new Vector2(m_Texture.Width, m_Texture.Height) / 2;
            m_SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);
            foreach (Particle p in m_Particles)
            {
                Vector3 screen = viewport.Project(p.Position, m_Projection, m_View, Matrix.Identity);
                // A projected Z outside 0..1 lies beyond the near or far plane, so the particle is
                // skipped.
                if (screen.Z < 0 || screen.Z > 1)
                    continue;
                float age = p.Time / p.Duration;
                // Sizes are in pixels for a 720-high viewport; a 1080-high viewport draws them 1.5
                // times larger.
                float size = MathHelper.Lerp(p.StartSize, p.EndSize, age) * viewport.Height / 720f;
                // Dividing by the texture width turns the pixel size into a sprite scale. Scaling
                // the colour by (1 - age) fades it to black, which adds nothing under additive
                // blending.
                m_SpriteBatch.Draw(m_Texture, new Vector2(screen.X, screen.Y), null, p.Color * (1 - age), p.Rotation, origin, size / m_Texture.Width, SpriteEffects.None, 0);
            }
            m_SpriteBatch.End();
        }
    }
}
