// Stand-in for UnityEngine.Time (engine, not rebuilt): a fixed step per frame driven by EngineHost.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Each frame advances time by exactly this step times timeScale. Unity's deltaTime is
        /// measured real frame time capped by maximumDeltaTime, which this stub stores but never
        /// reads.
        /// </summary>
        const float Step = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static double realtimeSinceStartupAsDouble => unscaledTime;
        public static double timeAsDouble => time;
        public static float timeSinceLevelLoad => time - _levelLoad;
        public static float deltaTime => Step * timeScale;
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledDeltaTime => Step;
        public static float fixedDeltaTime { get; set; } = Step;
        public static float fixedUnscaledDeltaTime => Step;
        public static float fixedTime => time;
        public static float fixedUnscaledTime => unscaledTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; private set; }
        public static int captureFramerate { get; set; }
        static float _levelLoad;
        internal static void BeginFrame() { frameCount++; time += deltaTime; unscaledTime += Step; }
        internal static void LevelLoaded() { _levelLoad = time; }
        internal static void Reset() { time = 0; unscaledTime = 0; frameCount = 0; timeScale = 1f; fixedDeltaTime = Step; _levelLoad = 0; }
    }
}
