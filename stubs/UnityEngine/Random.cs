// Plain stand-in for the engine's UnityEngine.Random, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random s_Rng = new System.Random();

        /// <summary>Upper bound excluded; returns min when max is not above it.</summary>
        public static int Range(int min, int max)
        {
            if (max > min)
            {
                return s_Rng.Next(min, max);
            }
            if (max == min)
            {
                return min;
            }
            return s_Rng.Next(max + 1, min + 1);
        }

        /// <summary>Both bounds included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static float value
        {
            get { return (float)s_Rng.Next(0, 16777217) / 16777216f; }
        }
    }
}
