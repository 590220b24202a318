// Stand-in for UnityEngine.Time: frame times advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime;
        static float s_UnscaledDeltaTime;
        internal static bool s_InFixed;
        internal static float s_LevelLoadTime;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime
        {
            get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        /// <summary>
        /// Gives the summed stepped frame time here, unlike Unity, where this is wall-clock time
        /// that also moves within a frame.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_LevelLoadTime; }
        }

        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            s_UnscaledDeltaTime = seconds;
            s_DeltaTime = seconds * timeScale;
            unscaledTime += seconds;
            time += s_DeltaTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = 0f;
            unscaledTime = 0f;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_LevelLoadTime = 0f;
            timeScale = 1f;
        }
    }
}
