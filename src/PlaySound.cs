/*
 * Plays the first AudioSource found on this object or its children; Start replaces any source set
 * in the inspector.
 */
using UnityEngine;


public class PlaySound : MonoBehaviour
{

    public AudioSource source;

	// Use this for initialization
	void Start () {
        source = GetComponentInChildren<AudioSource>();
	}

    public void PlaySoundSource()
    {
        if (source)
            source.Play();
    }
}
