// Stand-in for the Unity engine: Random (seeded, so runs repeat).
namespace UnityEngine
{
    /// <summary>Random numbers from one seeded generator, as Unity's Random.</summary>
    public sealed class Random
    {
        static System.Random _generator = new System.Random(0);

        internal static void Reseed(int seed)
        {
            _generator = new System.Random(seed);
        }

        /// <summary>A float between min and max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)(_generator.Next(0, 16777217) / 16777216.0) * (max - min);
        }

        /// <summary>An int from min (included) to max (excluded); min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? _generator.Next(min, max) : min;
        }

        /// <summary>A float between 0 and 1, both included.</summary>
        public static float value
        {
            get { return Range(0f, 1f); }
        }
    }
}
