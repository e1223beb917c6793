using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    public class ParticleSettings
    {
        public string TextureName = "Particles/whiteSmoke";

        public float ParticlesPerSecond = 10;

        public int MaxParticles = 100;

        // How long will the particles in this system last (seconds)?
        public float Duration = 1;

        // Give particles a random amount of time to exist (seconds)?
        public float DurationRandomness = 0;

        // How much does the emitter's velocity affect the particles?
        public float EmitterVelocitySensitivity = 1;

        // How fast should the particles move?
        public float MinHorizontalVelocity = 0;
        public float MaxHorizontalVelocity = 0;

        // How fast should the particles move?
        public float MinVerticalVelocity = 0;
        public float MaxVerticalVelocity = 0;

        // Simulate wind effect
        public Vector3 Gravity = Vector3.Zero;

        // How should the particles decelerate over time?
        public float EndVelocity = 1;

        // What color should the particles be at the start?
        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        // How fast should particle rotate
        public float MinRotateSpeed = 0;
        public float MaxRotateSpeed = 0;

        // How big should the particles be?
        public float MinStartSize = 100;
        public float MaxStartSize = 100;

        // How big should the particles grow / shrink over time
        public float MinEndSize = 100;
        public float MaxEndSize = 100;

        public string Shader = "ParticleEffect";
    }
}
