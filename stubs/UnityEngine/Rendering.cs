// Stand-in for Unity's engine: cameras, lights, renderers, meshes, materials, shaders, textures and sprites (state only).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightType { Directional = 1, Point = 2 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get { return (float)Screen.width / Screen.height; } }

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
        /// <summary>
        /// Maps over the whole screen and ignores rect, whereas Unity maps the point through the
        /// camera's pixel rect.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(new Vector3(s.x / Screen.width, s.y / Screen.height, 0)); }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public float intensity { get; set; } = 1f;
    }

    public class Projector : Behaviour
    {
        public float farClipPlane { get; set; } = 100f;
    }

    // OnBecameVisible goes to the object's scripts at the first render (end of frame) after the renderer becomes
    // active and enabled; OnBecameInvisible when it stops being so.
    public class Renderer : Component
    {
        bool shown;
        Material[] mats = new Material[0];
        internal override void OnLive(bool on)
        {
            if (!on && shown) { shown = false; Engine.Send(gameObject, "OnBecameInvisible", null); }
        }
        /// <summary>
        /// Checks only that the renderer is live, not whether any camera sees it, whereas Unity
        /// sends OnBecameVisible once a camera does.
        /// </summary>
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
                if (mats.Length == 0) mats = new[] { new Material((Shader)null) { instance = true } };
                else if (mats[0] != null && !mats[0].instance) { mats[0] = new Material(mats[0]) { instance = true, name = mats[0].name + " (Instance)" }; }
                return mats[0];
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself, unlike Unity, whose mesh getter gives the filter its own
        /// copy.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Mesh : Object { }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, float> globals = new Dictionary<int, float>();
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
        public void SetColor(string prop, Color c) { props[prop] = c; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
