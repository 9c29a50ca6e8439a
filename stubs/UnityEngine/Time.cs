// Stand-in for the Unity engine: Time, advanced by a fixed step per frame.
namespace UnityEngine
{
    /// <summary>
    /// Game time advances by a fixed step per frame scaled by timeScale; real time advances by the
    /// same step whatever timeScale is.
    /// </summary>
    public sealed class Time
    {
        /// <summary>Real seconds per frame: 50 frames a second, one fixed (physics) step each.</summary>
        internal const float FrameStep = 0.02f;

        static double _time;
        static double _realtime;
        static float _deltaTime;
        static float _timeScale = 1f;

        internal static void Reset()
        {
            _time = 0.0;
            _realtime = 0.0;
            _deltaTime = 0f;
            _timeScale = 1f;
        }

        internal static void Advance()
        {
            _deltaTime = FrameStep * _timeScale;
            _time += _deltaTime;
            _realtime += FrameStep;
        }

        /// <summary>Game seconds since the start (scaled by timeScale).</summary>
        public static float time { get { return (float)_time; } }

        /// <summary>Game seconds the last frame took.</summary>
        public static float deltaTime { get { return _deltaTime; } }

        /// <summary>Game time of the latest fixed step; one fixed step runs per frame.</summary>
        public static float fixedTime { get { return (float)_time; } }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        /// <summary>Real seconds since the start, not affected by timeScale.</summary>
        public static float realtimeSinceStartup { get { return (float)_realtime; } }
    }
}
