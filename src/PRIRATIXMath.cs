/*
 * Static vector and collision helpers: random numbers from one shared Random, headings and lengths
 * measured in the XZ plane with Y ignored, normalization that tolerates zero vectors, and
 * intersection tests. The tests cover ray-sphere, segment-segment, point-to-segment projection and
 * moving spheres. SphereSphereSweep builds a quadratic and hands it to QuadraticFormula; the other
 * methods are independent of one another.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace PRIRATIX
{
    class PRIRATIXMath
    {
        /// <summary>
        /// Horizontal length; Y is ignored, so (3, 100, 4) gives 5.
        /// </summary>
        public static float LengthXZ(Vector3 vec)
        {
            return (float)Math.Sqrt(vec.X * vec.X + vec.Z * vec.Z);
        }
        static Random m_Random = new Random();

        /// <summary>
        /// NextDouble lies in [0, 1), so the result lies in [min, max) and max itself is not
        /// returned when min &lt; max.
        /// </summary>
        public static float RandomFloat(float min, float max)
        {
            float num = (float)m_Random.NextDouble();

            return min + (max - min) * num;
        }

        // Returns a random integer between min and max, both inclusive
        public static int RandomInt(int min, int max)
        {
            // Random.Next excludes its upper bound, hence the +1 that makes max reachable.
            return m_Random.Next(min, max + 1);
        }

        public static Vector3 SafeNormalize(Vector3 vec)
        {
                vec.Normalize();

                // Normalizing a zero vector divides by zero length and yields NaN components,
                // which are replaced with Vector3.Zero.
                if (float.IsNaN(vec.X) || float.IsNaN(vec.Y) || float.IsNaN(vec.Z))
                    vec = Vector3.Zero;

                return vec;
        }

        /// <summary>
        /// Maps num linearly so that min gives 0 and max gives 1, then clamps. With min 10 and max
        /// 20, 15 gives 0.5 and 25 gives 1.
        /// </summary>
        public static float NormalizeFloat(float num, float min, float max)
        {
            num -= min;
            num /= max - min;

            return MathHelper.Clamp(num, 0f, 1f);
        }


        /// <summary>
        /// Heading in the XZ plane, measured from +Z toward +X, in [0, 2π). (1,0,0) gives π/2 and
        /// (-1,0,0) gives 2π - π/2 = 3π/2. Vectors shorter than 0.01 horizontally return 0.
        /// </summary>
        public static float ConvVecHeading(Vector3 vec)
        {
            float len = vec.X * vec.X + vec.Z * vec.Z;

            len = (float)Math.Sqrt(len);

            if (len < 0.01f)
                return 0;

            vec.X = vec.X / len;
            vec.Z = vec.Z / len;

            float ang = (float)Math.Acos(vec.Z);

            if (vec.X < 0f)
                ang = MathHelper.TwoPi - ang;
            return ang;
        }

        /// <summary>
        /// Signed turn from fFrom to fTo, wrapped into [-π, π] by a single 2π correction, so the
        /// inputs must already lie within one turn of each other. From 0.1 to 6.2, the raw 6.1
        /// becomes about -0.18.
        /// </summary>
        public static float DiffHeadings(float fFrom, float fTo)
        {
            float fFromTo = fTo - fFrom;

            if (fFromTo > MathHelper.Pi)
            {
                fFromTo -= MathHelper.TwoPi;
            }
            else if (fFromTo < -MathHelper.Pi)
            {
                fFromTo += MathHelper.TwoPi;
            }
            return (fFromTo);
        }

        /// <summary>
        /// Squared XZ length, for comparisons that don't need the square root.
        /// </summary>
        public static float LengthSq2D(Vector3 vec)
        {
            return (vec.X * vec.X + vec.Z * vec.Z);
        }

        // Normalize the forward, up, and right vectors of a matrix
        public static void NormalizeMatrix(ref Matrix m)
        {
            // Each axis is normalized on its own; the axes are not made perpendicular to one
            // another.
            Vector3 forward = m.Forward;

            forward.Normalize();

            m.Forward = forward;

            Vector3 up = m.Up;

            up.Normalize();

            m.Up = up;

            Vector3 right = m.Right;

            right.Normalize();

            m.Right = right;
        }

        /***************************************/
        public static bool SphereRayIntersect(
            Vector3 sphereCenter, float radius,
            Vector3 rayStart, Vector3 rayDirection,
            ref float collideDist)
        {
            // translate ray so sphere is at origin
            rayStart -= sphereCenter;

            // Solves |rayStart + t·dir|² = r² for t. Example: unit sphere at the origin, start
            // (0,0,-5), dir (0,0,1) gives a 1, b -10, c 24, disc 4 and q 6, so t0 is 6 and t1 is
            // 4. These are swapped to 4 and 6, and collideDist is 4.
            float a = Vector3.Dot(rayDirection, rayDirection);
            float b = 2 * Vector3.Dot(rayDirection, rayStart);
            float c = Vector3.Dot(rayStart, rayStart) - radius * radius;

            float disc = b * b - 4 * a * c;

            if (disc < 0)
                return false;

            /* There are two solutions to the system. We only care about
             * the closest one, or the minimum.
             */
            float temp = (float)Math.Sqrt(disc);
            float q;

            // Choosing the sign to match b avoids subtracting nearly equal values; the second root
            // then comes from c / q.
            if (b < 0)
                q = (-b - temp) / 2;
            else
                q = (-b + temp) / 2;

            // t is measured in units of rayDirection's length, so collideDist is a true distance
            // only for a unit direction.
            float t0 = q / a;
            float t1 = c / q;

            if (t0 > t1)
            {
                float tempT = t0;
                t0 = t1;
                t1 = tempT;
            }

            if (t1 < 0)
                return false; // object is "behind" us - deny!

            // The start is inside the sphere: the entry point lies behind, so the exit distance t1
            // is reported.
            if (t0 < 0)
            {
                collideDist = t1;
                return true;
            }

            collideDist = t0;
            return true;
        }
        /***************************************/
        public static bool LineSegmentIntersect2D(
            Vector3 P0Start, Vector3 P0End, Vector3 P1Start, Vector3 P1End,
            ref Vector3 intersection)
        {
            // Works in the XZ plane only. Ua and Ub are the fractions along each segment where the
            // infinite lines cross, and den is zero for parallel or collinear segments.
            float den = ((P1End.Z - P1Start.Z) * (P0End.X - P0Start.X)) - ((P1End.X - P1Start.X) * (P0End.Z - P0Start.Z));
            float numA = ((P1End.X - P1Start.X) * (P0Start.Z - P1Start.Z)) - ((P1End.Z - P1Start.Z) * (P0Start.X - P1Start.X));
            float numB = ((P0End.X - P0Start.X) * (P0Start.Z - P1Start.Z)) - ((P0End.Z - P0Start.Z) * (P0Start.X - P1Start.X));

            if (den == 0f)
                return false;

            float Ua = numA / den;
            float Ub = numB / den;

            // Example: (0,0,0)-(2,0,0) against (1,0,-1)-(1,0,1) gives den 4, Ua and Ub 0.5, and
            // intersection (1,0,0). Y is interpolated along the first segment.
            if ((Ua >= 0f) && (Ua <= 1f) && (Ub >= 0f) && (Ub <= 1f))
            {
                intersection = P0Start + ((Ua) * (P0End - P0Start));
                return true;
            }

            return false;
        }
        /***************************************/

        public static float ProjectPointOnLine(Vector3 P, Vector3 S0, Vector3 S1, out Vector3 result)
        {
            // Return the point on the line segment  (S0, S1) closest to the point P (in 3D).
            // Also return the position along the segment.

            Vector3 v = S1 - S0;
            Vector3 w = P - S0;

            // The returned value is the fraction along S0→S1. For S0 at the origin, S1 (10,0,0)
            // and P (4,3,0), c1 is 40 and c2 is 100, giving 0.4 and point (4,0,0). Before S0 the
            // value is at most 0 and past S1 it is at least 1, while result is clamped to the
            // endpoint.
            float c1 = Vector3.Dot(w, v);

            float c2 = Vector3.Dot(v, v);

            float b = c1 / c2;

            if (c1 <= 0f)
            {
                result = S0;
                return b;
            }

            float c3 = Vector3.Dot(v, v);

            if (c3 <= c1)
            {
                result = S1;
                return c1 / c3;
            }

            float distance = c1 / c3;

            result = S0 + distance * v;
                        
            return distance;
        }

        public static bool QuadraticFormula(float a, float b, float c, ref float r1, ref float r2)
        {
            // Requires a nonzero a. With a 1, b -3 and c 2 the determinant is 1, r1 is 2 and r2 is
            // 1; r1 is the larger root when a is positive.
            float determinant = b * b - 4 * a * c;

            if (determinant >= 0f)
            {
                float sqrtDet = (float)Math.Sqrt(determinant);

                float den = 1f / (2f * a);

                r1 = (-b + sqrtDet) * den;
                r2 = (-b - sqrtDet) * den;

                return true;
            }

            return false;
        }

        public static bool SphereSphereSweep(float ra, Vector3 A0, Vector3 A1, float rb, Vector3 B0, Vector3 B1)
        {
            float t0 = 0, t1 = 0;

            // Works in A's frame: w is B's starting offset from A and dv is B's motion relative to
            // A over the step. The test solves |w + t·dv| = ra + rb for t.
            Vector3 u = A1 - A0;
            Vector3 v = B1 - B0;
            Vector3 w = B0 - A0;

            Vector3 dv = v - u;

            float rab = ra + rb;

            // No point in testing if we are already intersecting
            if (Vector3.Dot(w, w) <= rab * rab)
            {
                t0 = 0;
                t1 = 0;

                return true;
            }

            // When neither sphere moves relative to the other, a is 0, the roots come out NaN and
            // the comparisons below fail, so the result is false.
            if (QuadraticFormula(Vector3.Dot(dv, dv), 2f * Vector3.Dot(dv, w), Vector3.Dot(w, w) - rab * rab, ref t0, ref t1))
            {
                if (t0 > t1)
                {
                    float temp = t0;
                    t0 = t1;
                    t1 = temp;
                }

                // The contact interval [t0, t1] must overlap the step's [0, 1) range.
                if (t0 < 1f && t1 >= 0f)
                    return true;

                return false;
            }

            return false;
        }
    }
}
