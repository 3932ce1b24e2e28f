/*
 * Invokes the inspector-assigned onBackPressed event on any frame Escape, the Android back button,
 * is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DeviceButtons : MonoBehaviour {

    public UnityEvent onBackPressed;

    private void Update() {
        if (onBackPressed != null && Input.GetKeyDown(KeyCode.Escape)) {
            onBackPressed.Invoke();
        }
    }
}
