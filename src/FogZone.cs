using UnityEngine;
using System.Collections;

public class FogZone : MonoBehaviour
{
	public float		blendTime			= 1f;
	public Color		fogColor			= Color.clear;
	public float		fogStartDistanceA	= 150;
	public float		fogEndDistanceA  	= 300;
	public float		fogStartDistanceB  = 60;
	public float		fogEndDistanceB  	= 100;
	public bool			startClear = true;
	public bool			enableOnStart = true;
	public bool			disableAtEnd = false;
	/// <summary>
	/// Shared across all zones so only one blend runs at a time.
	/// </summary>
	public static bool	blending 		= false;
	bool				ownsBlend		= false;

	IEnumerator BlendFog()
	{
		// Waits for any other zone's blend to finish.
		while(blending)
			yield return 0;

		blending = true;
		ownsBlend = true;

		float	lerp	= 0f;
		float 	rate 	= 1f / blendTime;

		Color initColor = Color.clear;
		if(startClear == false)
			initColor = RenderSettings.fogColor;
			
		if(enableOnStart == true)
			RenderSettings.fog = true;

		while(lerp < 1)
		{
			RenderSettings.fogColor = Color.Lerp(initColor,fogColor,lerp);
			RenderSettings.fogStartDistance = Mathf.Lerp(fogStartDistanceA, fogStartDistanceB, lerp);
			RenderSettings.fogEndDistance = Mathf.Lerp(fogEndDistanceA, fogEndDistanceB, lerp);
			
			// With blendTime 0 the rate is infinite and the loop ends after one frame; the values
			// after the loop finish on exactly B.
			lerp += Time.deltaTime * rate;
			yield return 0;
		}

		RenderSettings.fogColor = fogColor;
		RenderSettings.fogStartDistance = fogStartDistanceB;
		RenderSettings.fogEndDistance = fogEndDistanceB;
		
		if(disableAtEnd == true)
			RenderSettings.fog = false;

		blending = false;
		ownsBlend = false;
	}

	// Deactivating the zone stops its blend, so it frees the shared flag for the other zones.
	void OnDisable()
	{
		if(ownsBlend)
			blending = false;
		ownsBlend = false;
	}

	void OnTriggerEnter(Collider other)
	{
		// A zone entered during another blend is ignored, not queued.
		if(!blending)
			StartCoroutine(BlendFog());
	}
}
