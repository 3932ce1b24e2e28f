/*
 * Plays the chosen sound type through the shared AudioManager instance.
 */
using UnityEngine;


public class PlaySoundEffect : MonoBehaviour
{
    public AudioManager.SoundType sound;

    public void PlaySound()
    {
        AudioManager.instance.PlaySoundEffect(sound);
    }
}
