using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace PRIRATIX
{
    /// <summary>
    /// Structure describing the bits that make up one particle vertex.
    /// </summary>
    struct ParticleVertex
    {
        public Vector3 Position;        // Current position of the particle.
        public Vector3 Velocity;        // Initial velocity, in units per second.
        public Color Random;            // Four random values, packed into a Color.
        public float Time;              // Time (in seconds) at which this particle was created.

        public const int SizeInBytes = 8*4;
    }
}
