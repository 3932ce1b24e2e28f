/*
 * Fades a set of per-theme music sources in and out and passes a chosen theme's clip to
 * AudioManager as the main music. SetThemeSources must run first: it records each source's volume
 * and clip, which fade-in restores and ChangeMainTheme reads. Each fade call stops the previous
 * fade through themeSourceFader, so only one runs at a time.
 */
using UnityEngine;
using System.Collections;

public class MusicManager : MonoBehaviour 
{
	public static MusicManager instance;
	
	AudioSource[] themeSource = null;
	AudioClip[] themeClip = null;
	float[] themeVolume = null;
	Coroutine themeSourceFader = null;
	
	// Use this for initialization
	void Awake() 
	{ 
		instance = this;
	}
	/// <summary>
	/// The static reference is cleared only if it still points here, so a newer instance keeps it.
	/// </summary>
	void OnDestroy()
	{
		if( instance == this )
			instance = null;
	}
	
	
	public void SetThemeSources( AudioSource[] sources )
	{
		themeSource = sources;
		themeVolume = new float[themeSource.Length];
		themeClip = new AudioClip[themeSource.Length];
		for( int i=0 ; i<themeSource.Length ; i++ )
		{
			themeVolume[i] = themeSource[i].volume;
			themeClip[i] = themeSource[i].clip;
		}
	}
	
	IEnumerator FadeOutLevels( float fadeTime )
	{
		float[] startVolume = new float[themeSource.Length];
		for( int i=0 ; i<themeSource.Length ; i++ )
		{
			startVolume[i] = themeSource[i].volume;
		}
		
		// lerp falls from 1 to 0 at 1/fadeTime per second; with 0.2 s the rate is 5, about 12
		// frames at 60 fps. The final loop sets an exact zero because lerp overshoots.
		float lerp = 1f;
		float rate = 1f / fadeTime;
		while( lerp > 0f )
		{
			for( int i=0 ; i<themeSource.Length ; i++ )
			{
				themeSource[i].volume = startVolume[i] * lerp;
			}
			lerp -= Time.deltaTime * rate;
			yield return 0;
		}
		for( int i=0 ; i<themeSource.Length ; i++ )
		{
			themeSource[i].volume = 0;
		}
	}
	
	
	IEnumerator FadeInLevels( float fadeTime )
	{
		AudioClip mainMusicClip = AudioManager.instance.GetMusicClip();
		// When the main music is a theme clip, the matching theme source jumps to the main
		// source's playback time so the fade-in stays in step.
		if( mainMusicClip != AudioManager.instance.GetDefaultMusicClip() )
		{
			float mainSourceTime = AudioManager.instance.GetMusicSource().time;
			for( int i=0 ; i<themeSource.Length ; i++ )
				if( mainMusicClip == themeSource[i].clip )
					themeSource[i].time = mainSourceTime;
		}
		
		// set zero
		for( int i=0 ; i<themeSource.Length ; i++ )
		{
			themeSource[i].volume = 0f;
		}
		
		// fade
		float lerp = 0;
		float rate = 1f / fadeTime;
		while( lerp < 1f )
		{
			for( int i=0 ; i<themeSource.Length ; i++ )
			{
				themeSource[i].volume = themeVolume[i] * lerp;
			}
			lerp += Time.deltaTime * rate;
			yield return 0;
		}
		for( int i=0 ; i<themeSource.Length ; i++ )
		{
			themeSource[i].volume = themeVolume[i];
		}
	}
	

	
	public void FadeInThemeMusic( float time = 0.2f)
	{
		if( GameSettings.GetFlag( GameSettings.Flag.MusicDisabled ) )
			return;
		
		if( themeSourceFader != null )
		{
			StopCoroutine( themeSourceFader );
			themeSourceFader = null;
		}
		themeSourceFader = StartCoroutine( FadeInLevels( time ) );
	}
	public void FadeOutThemeMusic( float time = 0.2f)
	{
		if( themeSourceFader != null )
		{
			StopCoroutine( themeSourceFader );
			themeSourceFader = null;
		}
		themeSourceFader = StartCoroutine( FadeOutLevels( time ) );
	}
	
	public void ChangeMainTheme( int theme )
	{	
		// An out-of-range theme clears the main music; otherwise the theme clip plays on from its
		// source's current time.
		if( theme < 0 || theme >= themeSource.Length )
		{
			AudioManager.instance.SetMusicClip( null, 0 );
			return;
		}
		AudioManager.instance.SetMusicClip( themeClip[theme], themeSource[theme].time );
	}
}
