// Stand-in for UnityEngine.Time (Unity engine stand-in, see README.md). The player advances time
// by a fixed step each frame; inside FixedUpdate the fixed values are returned, as Unity does.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 0.02f;
        internal static double elapsed, unscaledElapsed, fixedElapsed;
        internal static bool inFixedStep;

        internal static void Reset()
        {
            elapsed = unscaledElapsed = fixedElapsed = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = FrameStep;
            inFixedStep = false;
        }

        public static float time
        {
            get { return (float)(inFixedStep ? fixedElapsed : elapsed); }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : FrameStep * timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return FrameStep; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledElapsed; }
        }

        public static float fixedDeltaTime { get; set; } = FrameStep;

        public static float timeScale { get; set; } = 1f;

        /// <summary>The player's unscaled clock; the interactive player keeps it in step with the wall clock.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)unscaledElapsed; }
        }

        public static int frameCount { get; internal set; }
    }
}
