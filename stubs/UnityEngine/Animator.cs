// Stand-in for Unity's engine: Animator (parameters and current state), AnimatorStateInfo and ParticleSystem.
//
// Host API (not Unity's), for the state changes and animation events the game waits for:
//   animator.AddTransition(string condition, string toState)
//       condition is a trigger name: SetTrigger(name) moves the animator to toState at its next update (after
//       Update, before LateUpdate), from any state, and uses up the trigger. A condition "Param=true" or
//       "Param=false" moves it to toState while that bool parameter has that value (when not there already).
//   animator.AddEvent(string state, float afterSeconds, string method)
//       on entering state, after that much scaled time (times speed), SendMessage(method) to its GameObject.
//   animator.Play(state) (or Play(state, layer, normalizedTime)) sets the state directly;
//   GetCurrentAnimatorStateInfo(0).IsName(state) reads it. A state's length is its latest event's time (1 s when it
//   has none); normalizedTime is the time in the state over that length.
//   The state the animator is in when it first becomes active is its entry state: like Unity, deactivating the
//   animator's object (or disabling it) puts it back to that state and clears its parameters.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        List<KeyValuePair<string, string>> transitions = new List<KeyValuePair<string, string>>();
        List<AnimEvent> events = new List<AnimEvent>();
        Dictionary<int, object> parameters = new Dictionary<int, object>();
        HashSet<int> triggers = new HashSet<int>();
        string state = "", entryState;
        float stateTime;

        class AnimEvent { public string state, method; public float time; public bool fired; }

        public float speed { get; set; } = 1f;

        public void AddTransition(string condition, string toState) { transitions.Add(new KeyValuePair<string, string>(condition, toState)); }
        public void AddEvent(string state, float afterSeconds, string method)
        {
            events.Add(new AnimEvent { state = state, time = afterSeconds, method = method });
        }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) h = (h ^ b) * 16777619;
            return (int)h;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { triggers.Add(id); }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { object v; return parameters.TryGetValue(id, out v) && v is bool && (bool)v; }
        public void SetFloat(int id, float value) { parameters[id] = value; }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (state != stateName) Enter(stateName);
                return;
            }
            Enter(stateName);
            stateTime = normalizedTime * Length(stateName);
            foreach (AnimEvent e in events) if (e.state == state && e.time < stateTime) e.fired = true;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            float len = Length(state);
            return new AnimatorStateInfo(state, stateTime / len);
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return new AnimatorStateInfo("", 0f); }

        float Length(string s)
        {
            float len = 0;
            foreach (AnimEvent e in events) if (e.state == s) len = Math.Max(len, e.time);
            return len > 0 ? len : 1f;
        }

        void Enter(string s)
        {
            state = s;
            stateTime = 0;
            foreach (AnimEvent e in events) if (e.state == s) e.fired = false;
        }

        internal override void OnLive(bool on)
        {
            if (on) { if (entryState == null) entryState = state; return; }
            parameters.Clear();
            triggers.Clear();
            Enter(entryState ?? "");
        }

        // the animator's update: transitions, state time and events
        internal void Tick()
        {
            for (int guard = 0; guard < 8; guard++)
            {
                bool moved = false;
                foreach (var t in transitions)
                {
                    int eq = t.Key.IndexOf('=');
                    if (eq < 0)
                    {
                        if (!triggers.Remove(StringToHash(t.Key))) continue;
                    }
                    else if (state == t.Value || GetBool(t.Key.Substring(0, eq)) != (t.Key.Substring(eq + 1) == "true")) continue;
                    Enter(t.Value);
                    moved = true;
                }
                if (!moved) break;
            }
            stateTime += Time.deltaTime * speed;
            foreach (AnimEvent e in events.ToArray())
            {
                if (e.state != state || e.fired || stateTime < e.time || !live) continue;
                e.fired = true;
                if (!Engine.Send(gameObject, e.method, null))
                    Debug.LogError("AnimationEvent '" + e.method + "' has no receiver!");
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state, float normalizedTime)
        {
            this.state = state; this.normalizedTime = normalizedTime;
        }
        public float normalizedTime { get; private set; }
        public bool IsName(string name) { return !string.IsNullOrEmpty(state) && (name == state || name == "Base Layer." + state); }
    }

    // Particles are neither simulated nor seen.
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }
}
