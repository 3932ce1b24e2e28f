// Stand-in for Unity's engine: UnityEvent and UnityAction (UnityEngine.Events).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> persistent = new List<UnityAction>();
        readonly List<UnityAction> calls = new List<UnityAction>();

        // Not Unity API at run time: a listener as set in the inspector; RemoveAllListeners keeps it.
        public void AddPersistentListener(UnityAction call) { persistent.Add(call); }
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke()
        {
            foreach (UnityAction a in persistent.ToArray()) a();
            foreach (UnityAction a in calls.ToArray()) a();
        }
    }
}
