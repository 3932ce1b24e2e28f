/*
 * Plays the chosen sound effect through AudioManager whenever the Button on this object is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonPlaySound : MonoBehaviour {

    public AudioManager.SoundType sound;

    void Start() {
        // Needs a Button on the same GameObject.
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(PlaySound);
    }

    private void PlaySound() {
        AudioManager.instance.PlaySoundEffect(sound);
    }
}
