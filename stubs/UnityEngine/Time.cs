// Stand-in for Unity's Time: follows the frames that Engine.Step runs.
namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;
        static float s_levelLoadTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This value advances only in BeginFrame, so unlike Unity's it does not move within a
        /// frame.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Unity smooths this value over recent frames; this stub returns the raw deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad { get { return time - s_levelLoadTime; } }
        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = fixedTime = 0f;
            frameCount = 0;
            s_timeScale = 1f;
            s_levelLoadTime = 0f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float realDelta)
        {
            ++frameCount;
            unscaledDeltaTime = realDelta;
            unscaledTime += realDelta;
            realtimeSinceStartup += realDelta;
            float d = realDelta > maximumDeltaTime ? maximumDeltaTime : realDelta;
            deltaTime = d * s_timeScale;
            time += deltaTime;
        }

        // Advances the fixed clock by one step while it is behind the frame's time.
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedTime + fixedDeltaTime > time + 1e-5f)
                return false;
            fixedTime += fixedDeltaTime;
            return true;
        }

        internal static void LevelLoaded() { s_levelLoadTime = time; }
    }
}
