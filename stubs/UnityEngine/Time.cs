// Stand-in for the Unity engine (UnityEngine): Time, Screen, Input and Debug, all set by the host driver. Not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values until the host sets them, unlike Unity, which reports the real
        /// screen or window size.
        /// </summary>
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return down[button]; }
        public static bool GetMouseButtonUp(int button) { return up[button]; }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
    }

    public static class Debug
    {
        /// <summary>
        /// This is always true in this stub, unlike Unity, which gives false in a player build that
        /// is not a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception", exception); }

        static void Write(string kind, object message)
        {
            var line = kind + ": " + (message == null ? "Null" : message.ToString());
            Host.Logs.Add(line);
            if (!Host.Quiet) Console.WriteLine(line);
        }
    }
}
