// Stand-in for Unity's engine: cameras, lights, renderers, meshes, materials, shaders, textures and sprites (state only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        float? fixedAspect;
        public float aspect { get { return fixedAspect ?? (float)Screen.width / Screen.height; } set { fixedAspect = value; } }

        // the first enabled camera tagged "MainCamera"
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                    if (c is Camera && c.live && !c.destroyed && c.gameObject.tag == "MainCamera") return (Camera)c;
                return null;
            }
        }

        public Ray ViewportPointToRay(Vector3 v)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * aspect;
            return new Ray(transform.position, transform.rotation * new Vector3((v.x - 0.5f) * 2 * w, (v.y - 0.5f) * 2 * h, 1f));
        }
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(new Vector3(s.x / Screen.width, s.y / Screen.height, 0)); }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class Projector : Behaviour
    {
        public float farClipPlane { get; set; } = 100f;
    }

    // OnBecameVisible goes to the object's scripts at the first render (end of frame) after the renderer becomes
    // active and enabled; OnBecameInvisible when it stops being so.
    public class Renderer : Component
    {
        bool on = true, shown;
        Material[] mats = new Material[0];
        public bool enabled { get { return on; } set { if (on != value) { on = value; Engine.Refresh(this); } } }
        internal override bool isOn { get { return on; } }
        internal override void OnLive(bool on)
        {
            if (!on && shown) { shown = false; Engine.Send(gameObject, "OnBecameInvisible", null); }
        }
        internal void Render()
        {
            if (live && !shown) { shown = true; Engine.Send(gameObject, "OnBecameVisible", null); }
        }
        public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new[] { value }; } }
        // like Unity, reading material gives this renderer its own copy
        public Material material
        {
            get
            {
                if (mats.Length == 0) mats = new[] { new Material((Shader)null) };
                else if (mats[0] != null && !mats[0].instance) { mats[0] = new Material(mats[0]) { instance = true, name = mats[0].name + " (Instance)" }; }
                return mats[0];
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < mats.Length; i++)
                    if (mats[i] != null && !mats[i].instance) mats[i] = new Material(mats[i]) { instance = true, name = mats[i].name + " (Instance)" };
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])value.Clone(); }
        }
        public Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                Bounds b = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                Vector3 s = Vector3.Scale(b.size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(b.center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, float> globals = new Dictionary<int, float>();
        public static Shader Find(string name) { return new Shader { name = name }; }
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        public static void SetGlobalFloat(int id, float value) { globals[id] = value; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        internal bool instance;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
        }
        Material() { }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string prop, Color c) { props[prop] = c; }
        public Color GetColor(string prop) { object v; return props.TryGetValue(prop, out v) && v is Color ? (Color)v : Color.white; }
        public void SetFloat(string prop, float f) { props[prop] = f; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        Texture2D() { }
    }

    public class Sprite : Object { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
