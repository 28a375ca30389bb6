// Stand-in for Unity's Time and Screen. Time advances by a fixed 1/60 s per frame (Engine.Step):
// deltaTime and time are scaled by timeScale, realtimeSinceStartup counts the same frames unscaled
// (it is not the wall clock). The screen is a fixed 960x640; there is no display.
namespace UnityEngine
{
    public static class Time
    {
        static float sTime, sRealtime;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        public static float time { get { return sTime; } }
        public static float realtimeSinceStartup { get { return sRealtime; } }

        internal static void Advance()
        {
            sTime += deltaTime;
            sRealtime += Engine.FrameTime;
        }

        internal static void Clear()
        {
            sTime = 0f;
            sRealtime = 0f;
            timeScale = 1f;
        }
    }

    public static class Screen
    {
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
    }
}
