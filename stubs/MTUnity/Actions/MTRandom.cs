// Working replacement of the company framework's MTRandom, written from its callers.
namespace MTUnity.Actions
{
    /// <summary>Random numbers from the engine's generator.</summary>
    public static class MTRandom
    {
        /// <summary>An int from min to max, both included.</summary>
        public static int GetRandomInt(int min, int max)
        {
            if (max < min)
            {
                int swap = min;
                min = max;
                max = swap;
            }
            return UnityEngine.Random.Range(min, max == int.MaxValue ? max : max + 1);
        }

        /// <summary>A float from min to max.</summary>
        public static float GetRandomFloat(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }
    }
}
