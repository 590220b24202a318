// Stand-in for UnityEngine.Random: a seeded pseudo-random source (int Range max-exclusive, float Range inclusive).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Random = new System.Random();

        /// <summary>
        /// The same seed gives System.Random's sequence in this stub, not the sequence Unity's own
        /// generator gives for that seed.
        /// </summary>
        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        public static float value { get { return (float)s_Random.NextDouble(); } }

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return s_Random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(s_Random.Next(0, (1 << 24) + 1) / (double)(1 << 24));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }
    }
}
