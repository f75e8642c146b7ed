// Stand-in for UnityEngine.Time (Unity engine): a fixed 1/60 s frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 60f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - s_LevelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        static float s_LevelLoadTime;

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            unscaledTime += FrameSeconds;
            // Real time also advances by the fixed frame here, whereas Unity's
            // realtimeSinceStartup follows the wall clock.
            realtimeSinceStartup += FrameSeconds;
            deltaTime = FrameSeconds * timeScale;
            time += deltaTime;
        }
        internal static void LevelLoaded() { s_LevelLoadTime = time; }
    }
}
