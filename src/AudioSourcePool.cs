/*
 * Creates a fixed set of child AudioSources up front and plays clips on them in turn, in
 * round-robin order. Other code reaches it through the static instance.
 */
using UnityEngine;

public class AudioSourcePool : MonoBehaviour 
{
	public static AudioSourcePool instance = null;

	public int numSources = 16;
	private AudioSource[] sources;
	int nextIndex = 0;

	void Awake()
	{
		sources = new AudioSource[numSources];

		for(int i = 0; i < numSources; i++)
		{
			GameObject go = new GameObject();
			go.name = "Source_" + i;
			go.transform.parent = transform;

			sources[i] = go.AddComponent<AudioSource>();
			sources[i].GetComponent<AudioSource>().playOnAwake = false;
		}

		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	public void Play(AudioClip clip, float volume, float pitch)
	{
		sources[nextIndex].clip = clip;
		sources[nextIndex].volume = volume;
		// Scaling pitch by timeScale lowers the pitch when the game runs in slow motion.
		sources[nextIndex].pitch = pitch * Time.timeScale;
		sources[nextIndex].Play();

		// Wraps to 0 after the last source. When more than numSources sounds overlap, the oldest
		// one still playing is cut off.
		nextIndex = (nextIndex + 1) % numSources;
	}
}
