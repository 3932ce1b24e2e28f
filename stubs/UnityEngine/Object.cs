// Stand-in for Unity's engine: the base Object (destroyed-aware equality, Destroy, Instantiate, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        internal bool destroyed;
        string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public int GetInstanceID() { return id; }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object || o == null ? this == (Object)o : false; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            // This stub silently marks the root of the object's hierarchy, whereas Unity warns
            // when the object is not a root GameObject or a component on one.
            if (g != null) g.transform.root.gameObject.keepOnLoad = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }

        internal Object CopyAsset()
        {
            // MemberwiseClone leaves fields that hold arrays, lists or other objects shared with
            // the original, unlike Unity's Instantiate, which copies serialized fields into the
            // clone.
            var o = (Object)MemberwiseClone();
            o.id = ++nextId;
            o.name = name + "(Clone)";
            return o;
        }
    }

    internal static partial class Engine
    {
        // Instantiate: a deep copy of the hierarchy; references into the copied hierarchy point at the copies.
        internal static Object Clone(Object original, Vector3 pos, Quaternion rot)
        {
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null) return original.CopyAsset();
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            root.transform.position = pos;
            root.transform.rotation = rot;
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
                var b = p.Key as Behaviour;
                if (b != null && !b.enabled) ((Behaviour)p.Value).SetOnSilently(false);
            }
            Propagate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, src.activeSelf || src.asset) { tag = src.tag, layer = src.layer };
            Transform t = g.transform, st = src.transform;
            map[src] = g;
            map[st] = t;
            t.SetParent(parent, false);
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (Component c in src.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.Attach(g);
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform ch in st.children) CloneTree(ch.gameObject, t, map, pairs);
            return g;
        }

        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == engineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface
                        || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>)))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v is ValueType || v is Type) return v;
            var o = v as Object;
            if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            var arr = v as Array;
            if (arr != null)
            {
                Array a = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) a.SetValue(CopyValue(arr.GetValue(i), map), i);
                return a;
            }
            var del = v as Delegate;
            if (del != null)
            {
                Delegate res = null;
                foreach (Delegate d in del.GetInvocationList())
                {
                    Object target = d.Target as Object, m;
                    res = Delegate.Combine(res, target != null && map.TryGetValue(target, out m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d);
                }
                return res;
            }
            Type t = v.GetType();
            if (v is IList && t.IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            if (v is IDictionary && t.IsGenericType)
            {
                var d = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = CopyValue(e.Value, map);
                return d;
            }
            if (v is IEnumerable && t.IsGenericType) return Activator.CreateInstance(t, v);
            if (t.Assembly == engineAssembly || (t.IsSerializable && t.Assembly != typeof(object).Assembly))
            {
                object c = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
                CopyFields(v, c, map);
                return c;
            }
            return v;
        }
    }
}
