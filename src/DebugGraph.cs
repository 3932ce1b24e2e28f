/*
 * Keeps one DebugGraph component reachable through a static instance and creates a GameObject for
 * it on demand; it also holds screen position, size and colour settings.
 */
using UnityEngine;

public class DebugGraph : MonoBehaviour {
    const string materialSrc = "Shader \"Lines/Colored Blended\" {  SubShader {    Pass {      Blend SrcAlpha OneMinusSrcAlpha      ZWrite Off Cull Off Fog { Mode Off }      BindChannels {        Bind \"vertex\", vertex Bind \"color\", color      }    }  }}";
    static DebugGraph instance;
	static Material lineMaterial;
	
	public Vector2 pos = Vector2.one * 0.025f;
	public Vector2 size = new Vector2(0.95f, 0.2f);
	public Color color = Color.red;
	public float shadowOffset = 1f;
	public float SHADE_SCALE = 5f;

	/// <summary>
	/// AddComponent runs Awake at once, and Awake sets instance, so this returns the new component.
	/// </summary>
	public static DebugGraph GetInstance() {
        if(!instance) {
            GameObject obj = new GameObject("DebugGraph");
            obj.AddComponent<DebugGraph>();
        }
        return instance;
    }
	
	public void AddData(float sample) {
	}
	
	void Awake() {
        instance = this;
    }
	
	/// <summary>
	/// The static is cleared only if it still points here, so destroying a second copy leaves the
	/// first one reachable.
	/// </summary>
	void OnDestroy() {
        if (instance == this) {
            instance = null;
        }
    }
}
