/*
 * Runs an end-screen dialog that offers to play an ad. Enabling it clears the closed animation
 * flag and both tracking flags. PlayAd shows an ad if one is ready and doubles the coins through
 * EndScreenHudFX only when the ad plays to the end. It then dismisses the dialog at once, so
 * Analytics gets the accepted and shown flags before any ad result comes back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class AdDialog : MonoBehaviour {

    private Animator animator;
    private int animId_closed;

    /// <summary>
    /// True once the player asks for an ad, even if none can be shown.
    /// </summary>
    private bool adAccepted = false;
    /// <summary>
    /// True only when Advertisement.Show was actually called.
    /// </summary>
    private bool adShown = false;

    private void Awake() {
        animator = GetComponent<Animator>();
        animId_closed = Animator.StringToHash("Closed");
    }

    private void OnEnable() {
        animator.SetBool(animId_closed, false);
        adAccepted = false;
        adShown = false;
    }

    private void DisableSelf() {
        gameObject.SetActive(false);
    }

    public void Dismiss() {
        animator.SetBool(animId_closed, true);

        Analytics.AdvertisingEvent("EndScreen", adAccepted, adShown);
    }

    public void PlayAd() {
        adAccepted = true;

        if (Advertisement.isInitialized && Advertisement.IsReady()) {
            adShown = true;

            var options = new ShowOptions();
            // Runs later, after the ad closes, by which time the dialog may already be closing.
            options.resultCallback = result => {
                Debug.Log("Ad result: " + result.ToString());
                if (result == ShowResult.Finished) {
                    EndScreenHudFX.instance.DoubleCoins();
                }
            };
            Advertisement.Show (null, options);
        } 
        else {
            Debug.Log ("Ad was not ready.");
        }
        // Runs on both branches, so when no ad was ready the event reports accepted with shown
        // false.
        Dismiss ();
    }

    public void Update() {
        // Not again while the dialog is closing.
        if (Input.GetKeyDown(KeyCode.Escape) && !animator.GetBool(animId_closed)) {
            Dismiss();
        }
    }
}
