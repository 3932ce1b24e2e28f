using UnityEngine;

/// <summary>
/// The sky behind the season maps: a gradient from topColors to bottomColors on this object's
/// material, blended between two seasons and dimmed by the screen fader. The colour arrays need an
/// entry for every season map the caller can pass.
/// </summary>
public class SkyGradient : MonoBehaviour
{
	public Color[] topColors;
	public Color[] bottomColors;

	Color top;
	Color bottom;
	float fadeValue = 1f;

	void Start()
	{
		ScreenFader.instance.AddSky(this);
	}

	public void SetGradientState(int from, int to, float blend)
	{
		top = Color.Lerp(topColors[from], topColors[to], blend);
		bottom = Color.Lerp(bottomColors[from], bottomColors[to], blend);
		Apply();
	}

	public void SetGradientFadeValue(float value)
	{
		fadeValue = value;
		Apply();
	}

	void Apply()
	{
		Material material = GetComponent<Renderer>().material;
		material.SetColor("_TopColor", top * fadeValue);
		material.SetColor("_BottomColor", bottom * fadeValue);
	}
}
