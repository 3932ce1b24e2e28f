/*
 * Slides a panel up or down with animator triggers and plays a matching whoosh sound. Star and
 * trophy bonus notices are switched on when the current theme is complete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonSlider : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the most recently awakened slider is the one other code reaches.
    /// </summary>
    public static ButtonSlider instance;

    public GameObject starBonusNotice;
    public GameObject trophyBonusNotice;

    private Animator animator;

    /// <summary>
    /// Starts down, so the first toggle sends the "Up" trigger.
    /// </summary>
    public bool sliderDown = true;

    private void Awake() {
        instance = this;
    }

    private void OnEnable() {
        if (RotateThemesController.instance.allStarsCollectedInTheme) {
            // Notices are only switched on here and never switched off.
            starBonusNotice.SetActive(true);
        }
        if (RotateThemesController.instance.allTrophiesCollectedInTheme) {
            trophyBonusNotice.SetActive(true);
        }
        // Fetched here rather than in Awake, so ToggleSlider works only after the object has been
        // enabled once.
        animator = GetComponent<Animator>();
    }

    public void ToggleSlider() {
        if (sliderDown) {
            AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_WooshOut);
            animator.SetTrigger("Up");
            sliderDown = false;
        }
        else {
            AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_WooshIn);
            animator.SetTrigger("Down");
            sliderDown = true;
        }
    }
}
