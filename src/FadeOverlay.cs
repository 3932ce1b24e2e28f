using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// A full-screen image over everything; its level is the image's opacity, so 1 hides the scene
/// (the opposite sense from ScreenFader). The level is kept across scene loads: the next scene's
/// overlay starts at the level last set.
/// </summary>
public class FadeOverlay : MonoBehaviour
{
    public static FadeOverlay instance;

    private static float fadeLevel = 0.0f;

    private Image image;

    void Awake()
    {
        instance = this;
        image = GetComponent<Image>();
        SetFadeLevel(fadeLevel);
    }

    void OnDestroy()
    {
        if (instance == this) {
            instance = null;
        }
    }

    public void SetFadeLevel(float level)
    {
        fadeLevel = level;
        Color color = image.color;
        color.a = level;
        image.color = color;
    }

    // To opaque.
    public Coroutine FadeIn(float fadeTime, Action onComplete)
    {
        return StartCoroutine(FadeTo(1.0f, fadeTime, onComplete));
    }

    // To clear.
    public Coroutine FadeOut(float fadeTime, Action onComplete)
    {
        return StartCoroutine(FadeTo(0.0f, fadeTime, onComplete));
    }

    IEnumerator FadeTo(float target, float fadeTime, Action onComplete)
    {
        float start = fadeLevel;
        float progress = 0.0f;
        // Unscaled time, so it also runs while the game is paused.
        while (progress < 1.0f) {
            progress = Mathf.Min(1.0f, progress + Time.unscaledDeltaTime / fadeTime);
            SetFadeLevel(Mathf.Lerp(start, target, progress));
            yield return null;
        }

        if (onComplete != null) {
            onComplete();
        }
    }
}
