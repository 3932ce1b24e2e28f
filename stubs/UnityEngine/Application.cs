// Stand-in for Unity's engine: Application, Screen, SystemInfo, QualitySettings, RenderSettings, Debug and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static void LoadLevel(string name) { Engine.LoadLevel(name, false); }
        public static void LoadLevel(int index)
        {
            if (index >= 0 && index < Engine.sceneOrder.Count) Engine.LoadLevel(Engine.sceneOrder[index], false);
            else Debug.LogError("Level index " + index + " couldn't be loaded.");
        }
        public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true); }
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;
        public static string persistentDataPath { get { return EngineHost.DataPath; } }
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        /// <summary>
        /// The full argument is ignored, whereas Unity also switches between fullscreen and
        /// windowed mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum DeviceType { Handheld }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceModel { get { return "Mono " + Environment.OSVersion.Platform; } }
    }

    public static class QualitySettings
    {
        internal static int level = 3;
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, 5); }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.grey;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class Debug
    {
        /// <summary>
        /// This is always false, whereas Unity gives true in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // a blank placeholder of the asked type named by its path, the same one until unloaded; a prefab is a
        // blank inactive GameObject kept out of the scene whose copies (Instantiate) are active
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o) return (T)o;
            // A path with no asset still gives a placeholder here, whereas Unity's Resources.Load
            // returns null for it.
            if (typeof(T) == typeof(GameObject)) o = new GameObject(path, false) { asset = true, keepOnLoad = true };
            else { o = (Object)Activator.CreateInstance(typeof(T), true); o.name = path; }
            loaded[key] = o;
            return (T)o;
        }
        public static void UnloadAsset(Object asset)
        {
            foreach (var kv in new List<KeyValuePair<string, Object>>(loaded))
                if (ReferenceEquals(kv.Value, asset)) loaded.Remove(kv.Key);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
