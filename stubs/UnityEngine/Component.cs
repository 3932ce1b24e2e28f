// Stand-in for Unity's engine: Component and Behaviour (enabled) with their life-cycle bookkeeping.

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        internal bool live, awoken, started, dying;

        internal void Attach(GameObject g)
        {
            owner = g;
            g.comps.Add(this);
            Engine.components.Add(this);
        }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public string tag { get { return owner.tag; } set { owner.tag = value; } }

        // whether the component counts as enabled (Behaviour, Renderer, Collider override it)
        internal virtual bool isOn { get { return true; } }
        // called when the component starts or stops being active and enabled
        internal virtual void OnLive(bool on) { }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get { return on; }
            set { if (on == value) return; on = value; Engine.Refresh(this); }
        }
        public bool isActiveAndEnabled { get { return live; } }
        internal override bool isOn { get { return on; } }
        internal void SetOnSilently(bool value) { on = value; }
    }
}
