// Stand-in for Unity's engine: MonoBehaviour (coroutines), ScriptableObject and the attributes scripts use.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Resume();
            return c;
        }
        public void StopCoroutine(Coroutine c) { if (c != null) c.Stop(); }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.ToArray()) if (c.owner == this) c.Stop();
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    /// <summary>
    /// An empty class in this stub: Unity's ScriptableObject also has CreateInstance, which is
    /// missing here.
    /// </summary>
    public class ScriptableObject : Object { }
}
