/*
 * On enable, fades the overlay in over 0.2 seconds, then loads the Bridge scene with frontend
 * loading turned off.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
    private void OnEnable()
    {
        FadeOverlay.instance.FadeIn(0.2f, delegate()
        {
            SceneBridge.loadFrontend = false;
            Application.LoadLevel("Bridge");
        });
    }
}
