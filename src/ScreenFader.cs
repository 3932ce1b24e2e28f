using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenFader : MonoBehaviour
{
	// Singleton instance
	public static ScreenFader instance;

	// Light-related effects to fade
	List<Light> lights = null;
	/// <summary>
	/// Base intensities, index-aligned with lights; fading always scales from these, so the two
	/// lists must be added to together.
	/// </summary>
	List<float> lightIntensities = null;
	List<SkyGradient> skies = null;

	// Ambient light and background color starting values
	Color ambientColor;
	Color cameraBgColor;

	// Shader's property ID
	int shaderScreenFade;

	// Storing the current fade level, for efficiency purposes
	float currentFade = 0.0f;

	// Fade coroutine-related variables
	bool fadeInProgress = false;
	float fadeValue;

	// Returns whether a fade is in progress
	public bool IsFading()
	{
		return fadeInProgress;
	}


	/* Init */

	void Awake()
	{
		// Assign singleton instance
		instance = this;

		// Init dynamic lists
		lights = new List<Light>();
		lightIntensities = new List<float>();
		skies = new List<SkyGradient>();

		// Init colors from the current scene values
		ambientColor = RenderSettings.ambientLight;
		// The colours captured here are the full-brightness targets, and every fade scales from
		// them.
		if (Camera.main)
			cameraBgColor = Camera.main.backgroundColor;

		// Init property ID
		shaderScreenFade = Shader.PropertyToID("screenFade");
	}

	// Add a light-related effect to the list of objects to be faded
	public void AddSky(SkyGradient sky)
	{
		skies.Add(sky);
	}

	// Add a light to the list of objects to be faded
	public void AddLight(Light theLight)
	{
		// Add light and its data to the lists
		lights.Add(theLight);
		// The unscaled intensity is stored before any fade is applied, so later fades never
		// compound.
		lightIntensities.Add(theLight.intensity);

		// If there's a fade in progress, apply fade to added light immediately
		if (fadeInProgress)
			theLight.intensity *= fadeValue;
	}


	/* Fade In and Out */

	public Coroutine FadeIn(float fadeTime, System.Action onComplete = null)
	{
		// Failsafe
		if (fadeInProgress || currentFade >= 1.0f)
			return null;

		return StartCoroutine(FadeCo(fadeTime, true, onComplete));
	}

	/// <summary>
	/// Returns null and never calls onComplete when a fade is running or the screen is already
	/// fully faded out.
	/// </summary>
	public Coroutine FadeOut(float fadeTime, System.Action onComplete = null)
	{
		// Failsafe
		if (fadeInProgress || currentFade <= 0.0f)
			return null;

		return StartCoroutine(FadeCo(fadeTime, false, onComplete));
	}

	// Instantly sets fade level for each light and other effects
	public void SetFadeLevel(float value)
	{
		// Iterate over registered lights
		for (int i = 0; i < lights.Count; i++)
		{
			// Set light's intensity
			lights[i].intensity = lightIntensities[i] * value;
		}

		// Iterate over registered skies
		for (int i = 0; i < skies.Count; i++)
		{
			// Set sky's fade value
			skies[i].SetGradientFadeValue(value);
		}

		// Set ambient light and background color
		RenderSettings.ambientLight = ambientColor * value;
		if (Camera.main)
			Camera.main.backgroundColor = cameraBgColor * value;

		// Set shader property
		Shader.SetGlobalFloat(shaderScreenFade, value);

		// Store current fade level
		currentFade = value;
	}


	/* Coroutine */

	IEnumerator FadeCo(float fadeTime, bool fadeIn, System.Action onComplete)
	{
		// Set coroutine-specific variables
		float progress = 0.0f;
		// Set before the first yield, so FadeIn and FadeOut refuse to start a second fade until
		// this one ends.
		fadeInProgress = true;   // Fading in progress

		// If it's a fade in, start from a fully faded level and wait a few frames
		if (fadeIn)
		{
			// A fade in starts fully dark, then holds for three frames before brightening.
			SetFadeLevel(0.0f);
			yield return 0;
			yield return 0;
			yield return 0;
		}


		// Progress the fade until it completes
		while (true)
		{
			// Progress fade
			float dt = Mathf.Min(Time.unscaledDeltaTime, 0.033333335f);
			// The frame time is capped at 1/30 s, so a hitch cannot skip most of the fade. For
			// example, with fadeTime 0.5 at 60 fps, each step adds about 0.033, taking about 30
			// frames.
			progress += dt / fadeTime;
			// Clamping makes the last step land exactly on 1, so the final level is exactly 1 or
			// 0.
			progress = Mathf.Min(progress, 1.0f);

			// Calculate fade value and apply it
			fadeValue = fadeIn ? progress : 1.0f - progress;
			// fadeValue is kept in a field so AddLight can scale a light registered mid-fade.
			SetFadeLevel(fadeValue);

			// Wait for next frame
			yield return 0;

			// Exit loop when progress has reached the end value of the fade
			if (progress >= 1.0f)
				break;
		}


		// If it's a fade out, keep the fully faded level and wait a few frames
		if (!fadeIn)
		{
			// Re-applies 0 and holds darkness for three frames before the callback runs.
			SetFadeLevel(0.0f);
			yield return 0;
			yield return 0;
			yield return 0;
		}

		// End of fade
		fadeInProgress = false;

		// Call optional callback action when the fade has ended
		if (onComplete != null)
			onComplete();
	}
}
