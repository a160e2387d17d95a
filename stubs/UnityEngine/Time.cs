// Stand-in for UnityEngine.Time: simulated time, a fixed 1/60 s a frame, so that every run is the same.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f;

        internal static bool s_InFixedUpdate;

        public static int frameCount { get; internal set; }
        public static float time { get; internal set; }
        public static float deltaTime => s_InFixedUpdate ? fixedDeltaTime : FrameStep;
        public static float unscaledDeltaTime => FrameStep;
        internal static float fixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}
