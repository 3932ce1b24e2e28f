// Stand-in for Unity's engine: Input (keys, buttons, axes, touches and acceleration that the host sets).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>(), wasDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] touchList = new Touch[0];

        // host side
        public static void SetKey(KeyCode key, bool isDown) { Set("key:" + key, isDown); }
        public static void SetButton(string name, bool isDown) { Set("button:" + name, isDown); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetTouches(params Touch[] touches) { touchList = touches ?? new Touch[0]; }
        public static void SetAcceleration(Vector3 a) { acceleration = a; }
        static void Set(string id, bool isDown) { if (isDown) down.Add(id); else down.Remove(id); }

        internal static void EndFrame()
        {
            wasDown.Clear();
            wasDown.UnionWith(down);
        }
        internal static void Reset()
        {
            down.Clear(); wasDown.Clear(); axes.Clear();
            touchList = new Touch[0];
            acceleration = Vector3.zero;
        }

        public static bool GetKey(KeyCode key) { return down.Contains("key:" + key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains("key:" + key) && !wasDown.Contains("key:" + key); }
        /// <summary>
        /// A button name that was never set reads false here, unlike Unity, which throws for a
        /// button not set up in its input settings.
        /// </summary>
        public static bool GetButton(string name) { return down.Contains("button:" + name); }
        public static bool GetButtonDown(string name) { return down.Contains("button:" + name) && !wasDown.Contains("button:" + name); }
        /// <summary>
        /// An axis that was never set reads 0 here, unlike Unity, which throws for an axis not set
        /// up.
        /// </summary>
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }

        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static Vector3 acceleration { get; private set; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        Escape = 27, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        RightShift = 303, LeftShift = 304, Menu = 319
    }
}
