// Stand-in for Unity's Random: a seedable generator of numbers, points and rotations, backed by System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_seed = Environment.TickCount;
        static System.Random s_rng = new System.Random(s_seed);

        public static int seed
        {
            get { return s_seed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            s_seed = seed;
            // Numbers come from System.Random here, not from the Xorshift 128 generator that Unity
            // uses. The same seed therefore gives a different sequence than it does in Unity, so
            // any value expected from a seeded run in Unity will differ in this stub.
            s_rng = new System.Random(seed);
        }

        // 0..1 with both ends included, in 2^24 steps.
        public static float value { get { return s_rng.Next(0x1000001) / (float)0x1000000; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max is excluded; when max < min the range runs the other way, still excluding max.
        public static int Range(int min, int max)
        {
            if (min < max) return s_rng.Next(min, max);
            if (min == max) return min;
            return min - s_rng.Next(0, min - max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    float sqr = p.sqrMagnitude;
                    if (sqr > 1E-04f) return p / (float)Math.Sqrt(sqr);
                }
            }
        }

        // A uniformly spread unit quaternion (from three uniform numbers).
        public static Quaternion rotation
        {
            get
            {
                double u1 = s_rng.NextDouble(), u2 = s_rng.NextDouble() * 2.0 * Math.PI, u3 = s_rng.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
