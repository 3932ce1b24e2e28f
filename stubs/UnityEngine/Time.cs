// Stand-in for Unity's engine: Time, advanced by the host's frames (60 a second unless the host says otherwise).
namespace UnityEngine
{
    public static class Time
    {
        static double t, ut, ft, dt, udt;
        static bool fixedPhase;
        static float scale = 1f;
        internal static double levelLoadTime;

        public static float time { get { return (float)(fixedPhase ? ft : t); } }
        public static float deltaTime { get { return fixedPhase ? fixedDeltaTime : (float)dt; } }
        public static float unscaledTime { get { return (float)ut; } }
        public static float unscaledDeltaTime { get { return (float)udt; } }
        public static float fixedTime { get { return (float)ft; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad { get { return (float)(t - levelLoadTime); } }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0 ? 0 : value; }
        }

        internal static void Reset()
        {
            t = ut = ft = dt = udt = levelLoadTime = 0;
            frameCount = 0;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            fixedPhase = false;
        }

        internal static void BeginFrame(double length)
        {
            frameCount++;
            udt = length;
            ut += udt;
            // Long frames are not capped, unlike Unity, which limits deltaTime to
            // maximumDeltaTime.
            dt = udt * scale;
            t += dt;
        }

        internal static bool NextFixedStep()
        {
            fixedPhase = ft + fixedDeltaTime <= t + 1e-6;
            if (fixedPhase) ft += fixedDeltaTime;
            return fixedPhase;
        }

        internal static void EndFixed() { fixedPhase = false; }
    }
}
