// Stand-in for Unity's engine: the player's frame loop, scenes and life-cycle calls, and the host's side of it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // Not Unity API: what the host uses to drive the engine.
    public static class EngineHost
    {
        public static string DataPath
        {
            get
            {
                string d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(d))
                    d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".runner-game");
                Directory.CreateDirectory(d);
                return d;
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!Engine.scenes.ContainsKey(name)) Engine.sceneOrder.Add(name);
            Engine.scenes[name] = build;
        }

        public static void Reset()
        {
            Engine.mainThread = Thread.CurrentThread;
            foreach (GameObject g in Engine.objects.ToArray())
                if (g.transform.parent == null) Engine.DestroyNow(g);
            Engine.objects.Clear();
            Engine.components.Clear();
            Engine.coroutines.Clear();
            Engine.destroyQueue.Clear();
            Engine.pendingLoads.Clear();
            Engine.scenes.Clear();
            Engine.sceneOrder.Clear();
            Action a;
            while (Engine.posted.TryDequeue(out a)) { }
            Application.loadedLevelName = "";
            Application.loadedLevel = -1;
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Screen.SetResolution(1280, 720, true);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Resources.loaded.Clear();
            QualitySettings.level = 3;
            AudioListener.volume = 1f;
            Application.targetFrameRate = -1;
        }

        // One frame that lasts 1/fps s, the device's rendering speed.
        public static void Step(float fps = 60) { Engine.Frame(1.0 / fps); }

        public static void Run(float seconds, float fps = 60)
        {
            int n = (int)Math.Round(seconds * fps);
            for (int i = 0; i < n; i++) Step(fps);
        }

        // The end of the game: each active component gets OnApplicationQuit.
        public static void Quit()
        {
            // Only OnApplicationQuit is sent here. When Unity quits, it also tears down the scene
            // and calls OnDisable and OnDestroy on its objects, which this stub does not do on
            // quit.
            foreach (Component c in Engine.components.ToArray())
                if (c.live && !c.destroyed) Engine.Call(c, "OnApplicationQuit");
        }

        public static void Post(Action action) { Engine.posted.Enqueue(action); }

        public static bool IsMainThread { get { return Engine.mainThread == null || Thread.CurrentThread == Engine.mainThread; } }
    }

    internal static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<string> sceneOrder = new List<string>();
        internal static readonly List<KeyValuePair<string, bool>> pendingLoads = new List<KeyValuePair<string, bool>>();
        internal static Thread mainThread;
        static int deferring;
        static bool inFrame;

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Debug.LogException(e);
        }

        // ---- messages ----
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
            return byName[name] = m;
        }

        // calls method on c if it has one; returns whether it had one
        internal static bool Call(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour)) return false;
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator && c) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
            }
            catch (Exception e) { Report(e); }
            return true;
        }

        internal static bool Send(GameObject g, string method, object value)
        {
            bool got = false;
            foreach (Component c in g.comps.ToArray()) if (!c.destroyed) got |= Call(c, method, value);
            return got;
        }

        // ---- life cycle ----
        internal static void Refresh(Component c)
        {
            if (deferring > 0 || c.destroyed) return;
            bool active = c.gameObject.activeInHierarchy && !c.dying;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
                active = c.gameObject.activeInHierarchy && !c.dying && !c.destroyed;
            }
            bool want = active && c.awoken && c.isOn;
            if (!active) foreach (Coroutine co in coroutines) if (co.owner == c) co.Stop();
            if (want == c.live) return;
            c.live = want;
            c.OnLive(want);
            Call(c, want ? "OnEnable" : "OnDisable");
        }

        internal static void Propagate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) Refresh(c);
            foreach (Transform t in g.transform.children.ToArray())
                if (t.gameObject.activeSelf) Propagate(t.gameObject);
        }

        static void StartPass()
        {
            for (int i = 0; i < components.Count; i++)
            {
                Component c = components[i];
                if (c.live && !c.started && !c.destroyed)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
        }

        static void CallAll(string method)
        {
            foreach (Component c in components.ToArray())
                if (c.live && c.started && !c.destroyed) Call(c, method);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            var g = o as GameObject;
            if (g != null)
            {
                g.dying = true;
                Propagate(g);
                var all = g.transform.GetComponentsInChildren<Transform>(true);
                g.transform.Detach();
                foreach (Transform t in all)
                {
                    foreach (Component c in t.gameObject.comps.ToArray()) Kill(c);
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                return;
            }
            var comp = o as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted."); return; }
                comp.dying = true;
                Refresh(comp);
                Kill(comp);
                comp.gameObject.comps.Remove(comp);
                return;
            }
            o.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c.awoken) Call(c, "OnDestroy");
            foreach (Coroutine co in coroutines) if (co.owner == c) co.Stop();
            c.destroyed = true;
        }

        // ---- scenes ----
        internal static void LoadLevel(string name, bool additive)
        {
            if (name == null || !scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
            if (inFrame || deferring > 0) { pendingLoads.Add(new KeyValuePair<string, bool>(name, additive)); return; }
            if (!additive)
            {
                foreach (GameObject g in objects.ToArray())
                    if (g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
                Application.loadedLevelName = name;
                Application.loadedLevel = sceneOrder.IndexOf(name);
                Time.levelLoadTime = Time.time;
            }
            deferring++;
            try { scenes[name](); }
            catch (Exception e) { Report(e); }
            finally { deferring--; }
            foreach (Component c in components.ToArray()) Refresh(c);
            if (!additive)
                foreach (Component c in components.ToArray())
                    if (c.live) Call(c, "OnLevelWasLoaded", Application.loadedLevel);
            RunPendingLoads();
        }

        static void RunPendingLoads()
        {
            while (pendingLoads.Count > 0 && !inFrame && deferring == 0)
            {
                var p = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadLevel(p.Key, p.Value);
            }
        }

        // ---- the frame ----
        internal static void Frame(double length)
        {
            mainThread = Thread.CurrentThread;
            inFrame = true;
            try
            {
                Time.BeginFrame(length);
                Action a;
                int n = posted.Count;
                while (n-- > 0 && posted.TryDequeue(out a))
                {
                    try { a(); } catch (Exception e) { Report(e); }
                }
                StartPass();
                while (Time.NextFixedStep())
                {
                    CallAll("FixedUpdate");
                    Physics.Simulate();
                }
                Time.EndFixed();
                StartPass();
                CallAll("Update");
                foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(false)) c.Resume();
                foreach (Component c in components.ToArray()) if (c.live && c is Animator) ((Animator)c).Tick();
                CallAll("LateUpdate");
                foreach (Component c in components.ToArray()) if (c is Renderer && c.live) ((Renderer)c).Render();
                Input.EndFrame();
                foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(true)) c.Resume();
                coroutines.RemoveAll(c => c.done);
                for (int i = 0; i < destroyQueue.Count; i++)
                {
                    if (destroyQueue[i].Value > Time.time) continue;
                    Object o = destroyQueue[i].Key;
                    destroyQueue.RemoveAt(i--);
                    DestroyNow(o);
                }
                components.RemoveAll(c => c.destroyed);
            }
            finally { inFrame = false; }
            RunPendingLoads();
        }

    }
}
