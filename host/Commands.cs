using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // The typed commands: what the device's player (keys, touches, tilt), the UI's clicks and the
    // engine's messages would do, with frames run at 60 a second unless `wait` gives another rate.
    public static class Commands
    {
        // Frames paced to the clock, as on the device, so that the game's worker threads (billing) keep up
        // with `wait`; tests leave it off and run frames as fast as they can.
        public static bool realTime;

        public static void Run(string line, TextWriter output)
        {
            string[] w = line.Trim().Split((char[])null, 4, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) {
                return;
            }
            switch (w[0]) {
                case "load": Load(w[1], output); break;
                case "wait": Wait(Num(w[1]), w.Length > 2 ? Num(w[2]) : 60); break;
                case "key": Key(w[1], true); EngineHost.Step(); Key(w[1], false); break;
                case "hold": Key(w[1], true); break;
                case "release": Key(w[1], false); break;
                case "tap": Drag(Num(w[1]), Num(w[2]), Num(w[1]), Num(w[2]), 0); break;
                case "drag":
                    string[] d = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    Drag(Num(d[1]), Num(d[2]), Num(d[3]), Num(d[4]), Num(d[5]));
                    break;
                case "tilt": Input.SetAcceleration(new Vector3(Num(w[1]), 0, 0)); break;
                case "click": Click(w[1], output); break;
                case "show": Show(w[1], output); break;
                case "send": Send(w[1], w[2], w.Length > 3 ? w[3] : null, output); break;
                default: output.WriteLine("unknown command: " + line); break;
            }
        }

        static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        // A level only of a season the player may play, as the game's own menus load them.
        static void Load(string scene, TextWriter output)
        {
            int level = LevelData.GetLevelIndex(scene);
            if (level >= 0 && !GameData.GetThemeAvailable((int)LevelData.GetLevelTheme(level))) {
                output.WriteLine(scene + ": its season is not available");
                return;
            }
            Application.LoadLevel(scene);
        }

        // Frames of 1/fps s each, the device's rendering speed.
        static void Wait(float seconds, float fps)
        {
            if (!realTime) {
                EngineHost.Run(seconds, fps);
                return;
            }
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            int frames = Mathf.RoundToInt(seconds * fps);
            for (int i = 1; i <= frames; i++) {
                EngineHost.Step(fps);
                int ahead = (int)(i * 1000 / fps - clock.ElapsedMilliseconds);
                if (ahead > 0) {
                    System.Threading.Thread.Sleep(ahead);
                }
            }
        }

        static void Key(string name, bool down)
        {
            if (name == "Jump") {
                Input.SetButton(name, down);
            } else {
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true), down);
            }
        }

        // One finger: down at the start, moved over the time given (none for a tap), up at the end.
        static void Drag(float x1, float y1, float x2, float y2, float seconds)
        {
            Vector2 from = new Vector2(x1, y1);
            Touch(from, TouchPhase.Began);
            int frames = Mathf.RoundToInt(seconds * 60);
            for (int i = 1; i <= frames; i++) {
                Touch(Vector2.Lerp(from, new Vector2(x2, y2), (float)i / frames), TouchPhase.Moved);
            }
            Touch(new Vector2(x2, y2), TouchPhase.Ended);
            Input.SetTouches();
        }

        static void Touch(Vector2 position, TouchPhase phase)
        {
            Input.SetTouches(new Touch { fingerId = 0, position = position, phase = phase });
            EngineHost.Step();
        }

        // A path as GameObject.Find takes it; the part below the first name is found even when inactive.
        public static GameObject Find(string path)
        {
            int slash = path.IndexOf('/', 1);
            if (slash < 0) {
                return GameObject.Find(path);
            }
            GameObject root = GameObject.Find(path.Substring(0, slash));
            Transform t = root != null ? root.transform.Find(path.Substring(slash + 1)) : null;
            return t != null ? t.gameObject : null;
        }

        static void Click(string path, TextWriter output)
        {
            GameObject g = Find(path);
            Button button = g != null ? g.GetComponent<Button>() : null;
            if (button != null && g.activeInHierarchy && button.interactable) {
                button.onClick.Invoke();
            } else {
                output.WriteLine(path + ": " + (button == null ? "no button" : "not clickable"));
            }
        }

        static void Show(string path, TextWriter output)
        {
            GameObject g = Find(path);
            if (g == null) {
                output.WriteLine(path + ": not found");
                return;
            }
            Text text = g.GetComponent<Text>();
            TextMesh mesh = g.GetComponent<TextMesh>();
            string shown = text != null ? text.text : mesh != null ? mesh.text : null;
            output.WriteLine(path + ": " + (g.activeInHierarchy ? "active" : "inactive") + (shown != null ? " \"" + shown + "\"" : ""));
        }

        static void Send(string path, string method, string arg, TextWriter output)
        {
            GameObject g = Find(path);
            if (g == null) {
                output.WriteLine(path + ": not found");
                return;
            }
            // The store's results reach Global from the game's billing code alone.
            if (g.GetComponent<Global>() != null) {
                output.WriteLine(path + ": not sent; only the store's billing reaches Global");
                return;
            }
            int i;
            float f;
            if (arg == null) {
                g.SendMessage(method);
            } else if (int.TryParse(arg, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) {
                g.SendMessage(method, i);
            } else if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
                g.SendMessage(method, f);
            } else {
                g.SendMessage(method, arg);
            }
        }
    }
}
