using System.Linq;
using Microsoft.Xna.Framework;
using PRIRATIX;

namespace PRIRATIX
{
    public class ParticleEmitter
    {
        #region Fields

        ParticleSystem particleSystem;

        Vector3 previousPosition;

        float timeLeftOver;

        public float RandRadius = 0f;

        public bool Enabled = true;
        #endregion


        #region Initialization


        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        public ParticleEmitter(ParticleSystem particleSystem,
                               float particlesPerSecond,
                               Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;

            previousPosition = initialPosition;
        }
        #endregion

        public void Update(Vector3 newPosition)
        {
            float timeDelta = MainGame.ElapsedTime;

            if (timeDelta > 0.0f && Enabled)
            {
                // Work out the average velocity of the emitter over the last time period.
                Vector3 velocity = (newPosition - previousPosition) / timeDelta;

                // Start with whatever time was left over from the previous frame.
                float timeToSpend = timeLeftOver + timeDelta;

                // Counter for looping over the time interval.
                float currentTime = -timeLeftOver;

                // Work out how long each particle should take to be emitted.
                float timePerParticle = 1.0f / particleSystem.Settings.ParticlesPerSecond;

                // Keep emitting particles until we have used up all the time.
                while (timeToSpend > timePerParticle)
                {
                    currentTime += timePerParticle;
                    timeToSpend -= timePerParticle;

                    // Work out the exact position at the particle within
                    // the line swept out by the emitter over the course of this frame.
                    float mu = currentTime / timeDelta;

                    Vector3 pos = Vector3.Lerp(previousPosition, newPosition, mu);

                    // Create the new particle.
                    particleSystem.AddParticle(pos + new Vector3(PRIRATIXMath.RandomFloat(-RandRadius, RandRadius), PRIRATIXMath.RandomFloat(-RandRadius, RandRadius), PRIRATIXMath.RandomFloat(-RandRadius, RandRadius)),
                                               velocity);
                }

                // Save any leftover time for the next frame.
                timeLeftOver = timeToSpend;
            }

            previousPosition = newPosition;
        }

    }
}
