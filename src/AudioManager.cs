/*
 * Plays sound effects and controls music and overall volume. SoundEffect entries hold the clip
 * variants for each sound type, and AudioManager indexes them by type in Awake so that
 * PlaySoundEffect can pick a clip and pass it to AudioSourcePool. It also owns the music
 * AudioSource and runs music fades and listener-volume fades as coroutines. The sound and music
 * toggles are stored in GameSettings flags and saved through Persist when they change. Other code
 * reaches it through the static instance, which is set in Awake and cleared on destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SoundEffect
{
	public AudioManager.SoundType type;
	public AudioClip[] clips;
	public float volume = 1.0f;
	public float pitch = 1.0f;
	int lastIndex = 0;

	/// <summary>
	/// Picks a random clip but, when there are two or more, avoids repeating the last pick: a roll
	/// equal to lastIndex moves to the next index and wraps to 0. For example, with 3 clips and
	/// lastIndex 2, a roll of 2 becomes 0.
	/// </summary>
	public AudioClip GetRandomClip()
	{
		if(clips.Length == 0)
		{
			return null;
		}
		else if(clips.Length == 1)
		{
			return clips[0];
		}
		else
		{
			int index = Random.Range(0, clips.Length);
			
			if(index == lastIndex)
			{
				index++;
				
				if(index == clips.Length)
				{
					index = 0;
				}
			}
			
			lastIndex = index;
			
			return clips[lastIndex];
		}
	}
}

public class AudioManager : MonoBehaviour 
{
	public enum SoundType : byte
	{
		None,
		UI_Button_Forward,
		UI_Button_Back,
		UI_Error,
		UI_Click,
		UI_Select,
		UI_WooshIn,
		UI_WooshOut,
		UI_ToggleOn,
		UI_ToggleOff,

		// Game
		CoinSmall = 64,
		CoinLarge,
		SpeedBoost,
		SpeedBoostPickup,
		Gem,
		Jump,
		Bounce,
		Hit,
		Count1,
		Count2,
		Count3,
		Pop,
		Scorpion,
		Mammoth,
		Tap,
		Go,
		Death,
		BoostReady,
		Goat,
		Caveman,
		Tiger,
		Chicken,
		FootStep,
		MayanMan,
		CretaceousMan,
		JurrasicMan,
		DooDoo,
		HurtShort,
		HurtLong,
		Plant,
		TRex,
		Crab,
		Notice,
		Pterodactyl,
		ShortFart,
		LongFart,
		GoodLuck
	};

	public static AudioManager instance = null;

	public GameObject musicOn = null;
	public GameObject musicOff = null;
	public GameObject soundOn = null;
	public GameObject soundOff = null;

	public SoundEffect[] soundEffects;

	[SerializeField]
	AudioSource music = null;
	
	private int effectMin, effectMax;
	SoundEffect[] sortedEffects;

	bool musicPlaying;
	float musicDefaultVolume;
	AudioClip musicDefaultClip;
	Coroutine musicFader;
	public delegate void OnCompleteDelegate();
	OnCompleteDelegate musicFadeCompleteCB;
	bool soundFadeInProgress;

	void Awake()
	{
		GameObject musicObject = GameObject.Find("Music");

		if(musicObject != null)
		{
			music = musicObject.GetComponent<AudioSource>();
		}

		musicDefaultVolume = music.volume;
		musicDefaultClip = music.clip;

		instance = this;

		// The minimum starts high so the first entry sets it.
		effectMin = int.MaxValue;
		effectMax = 0;

		// Here we figure out media sections that sound effects fall into
		// We use this to create our sorted effects view
		for(int i = 0; i < soundEffects.Length; i++)
		{
			effectMin = Mathf.Min(effectMin, ((int)soundEffects[i].type));
			effectMax = Mathf.Max(effectMax, ((int)soundEffects[i].type));
		}

		// Build our list now
		int count = effectMax + 1 - effectMin;
		// The array covers effectMin to effectMax inclusive. For example, types 1 and 66 give 66
		// slots, and types with no entry stay null. If two entries share a type, the later one
		// overwrites the earlier one.
		sortedEffects = new SoundEffect[count];

		foreach(SoundEffect fx in soundEffects)
		{
			sortedEffects[(byte)fx.type - effectMin] = fx;	
		}
	}

	void Start()
	{
		// musicPlaying records whether music is meant to be running. EnableMusic only starts or
		// stops playback when it is set.
		musicPlaying = music.playOnAwake;
		// Applies the saved toggles. Because of the flag comparison inside EnableSound and
		// EnableMusic, nothing is saved here when the settings already match.
		EnableSound(!GameSettings.GetFlag(GameSettings.Flag.SoundDisabled));
		EnableMusic(!GameSettings.GetFlag(GameSettings.Flag.MusicDisabled));

		// Outside the front end the listener starts silent; GameManager fades it in with FadeInSound.
		if (!Application.loadedLevelName.Equals("Frontend"))
			AudioListener.volume = 0f;
	}

	void OnDestroy()
	{
		if(instance == this)
		{
			instance = null;
		}
	}

	public void PlaySoundEffect(SoundType type)
	{
		// Types outside the configured range are ignored. Inside the range, a null slot means that
		// type has no entry.
		if((byte)type < effectMin || (byte)type > effectMax)
		{
			return;
		}
		
		SoundEffect fx = sortedEffects[(byte)type - effectMin];
		
		if(fx != null)
		{
			AudioSourcePool.instance.Play(fx.GetRandomClip(), fx.volume, fx.pitch);
		}
	}

	public void PlayMusic()
	{
		musicPlaying = true;

		if(!GameSettings.GetFlag(GameSettings.Flag.MusicDisabled))
		{
			music.Play();
		}
	}

	public bool IsMusicPlaying()
	{
		return musicPlaying;
	}

	public Coroutine FadeInMusic(float fadeTime, OnCompleteDelegate onComplete = null)
	{
		// A running fade is stopped and its completion callback is called first, so a caller
		// waiting on the old fade is still notified.
		if(musicFader != null)
		{
			StopCoroutine(musicFader);

			if(musicFadeCompleteCB != null)
			{
				musicFadeCompleteCB();
			}
		}

		music.volume = 0.0f;

		musicFadeCompleteCB = onComplete;
		musicFader = StartCoroutine(MusicFadeCo(fadeTime, true, onComplete));

		return musicFader;
	}

	public Coroutine FadeOutMusic(float fadeTime, OnCompleteDelegate onComplete = null)
	{
		if(musicFader != null)
		{
			StopCoroutine(musicFader);

			if(musicFadeCompleteCB != null)
			{
				musicFadeCompleteCB();
			}
		}

		music.volume = musicDefaultVolume;

		musicFadeCompleteCB = onComplete;
		musicFader = StartCoroutine(MusicFadeCo(fadeTime, false, onComplete));

		return musicFader;
	}

	IEnumerator MusicFadeCo(float fadeTime, bool fadeIn, OnCompleteDelegate onComplete)
	{
		float dt;
		float progress = 0.0f;

		while(true)
		{
			// Unscaled time keeps fades running while the game is paused. Capping each step at
			// 1/30 s keeps one long frame from skipping most of the fade. For example, a fadeTime
			// of 1 at 60 fps takes about 60 frames.
			dt = Mathf.Min(Time.unscaledDeltaTime, 1.0f/30.0f);
			progress += dt / fadeTime;
			progress = Mathf.Min (progress, 1.0f);

			float fadeValue = (fadeIn == true ? progress : (1.0f - progress));

			music.volume = fadeValue * musicDefaultVolume;

			// The final volume is set and a frame passes before the loop exits, so the callback
			// runs one frame after the volume reaches its end value.
			yield return 0;

			if(progress >= 1.0f)
			{
				break;
			}
		}

		// These are cleared before the callback, so a new fade started inside onComplete is not
		// stopped, and this fade does not call it back.
		musicFadeCompleteCB = null;
		musicFader = null;

		if(onComplete != null)
		{
			onComplete();
		}
	}

	public void SetMusicClip(AudioClip clip, float time = 0.0f)
	{
		// A null clip restores the clip the music source had in Awake.
		if(clip != null)
		{
			music.clip = clip;
		}
		else
		{
			music.clip = musicDefaultClip;
		}

		music.time = time;
	}

	public AudioClip GetMusicClip()
	{
		return music.clip;
	}

	public AudioClip GetDefaultMusicClip()
	{
		return musicDefaultClip;
	}

	public AudioSource GetMusicSource()
	{
		return music;
	}

	public Coroutine FadeInSound(float fadeTime)
	{
		// Returns null without fading while another sound fade is running or sound is switched
		// off, so callers must handle a null Coroutine.
		if(soundFadeInProgress == true || GameSettings.GetFlag(GameSettings.Flag.SoundDisabled) == true)
		{
			return null;
		}

		AudioListener.volume = 0.0f;
		return StartCoroutine(SoundFadeCo(fadeTime, true));
	}

	public Coroutine FadeOutSound(float fadeTime)
	{
		if(soundFadeInProgress == true || GameSettings.GetFlag(GameSettings.Flag.SoundDisabled) == true)
		{
			return null;
		}

		AudioListener.volume = 1.0f;
		return StartCoroutine(SoundFadeCo(fadeTime, false));
	}

	IEnumerator SoundFadeCo (float fadeTime, bool fadeIn)
	{
		float progress = 0.0f;
		soundFadeInProgress = true;

		while(true)
		{
			float dt = Mathf.Min(Time.unscaledDeltaTime, 1.0f/30.0f);
			progress += dt / fadeTime;
			progress = Mathf.Min (progress, 1.0f);

			float fadeValue = (fadeIn == true ? progress : (1.0f - progress));
			AudioListener.volume = fadeValue;

			yield return 0;

			if(progress >= 1.0f)
			{
				break;
			}
		}

		soundFadeInProgress = false;
	}

	public void EnableSound(bool enable)
	{
		if(soundOn != null)
		{
			soundOn.SetActive(enable);
			soundOff.SetActive(!enable);
		}

		AudioListener.volume = enable == true ? 1 : 0;

		bool soundDisabled = GameSettings.GetFlag(GameSettings.Flag.SoundDisabled);

		// soundDisabled equals enable only when the stored flag contradicts the request, for
		// example enable true while SoundDisabled is true. Settings are written and saved only on
		// a real change.
		if( soundDisabled == enable)
		{
			GameSettings.SetFlag (GameSettings.Flag.SoundDisabled, !enable);
			Persist.SaveSettings();
		}
	}

	public void EnableMusic(bool enable)
	{
		if(musicOn != null)
		{
			musicOn.SetActive(enable);
			musicOff.SetActive(!enable);
		}

		// Playback is only changed when music is meant to be running. Otherwise the toggle just
		// updates the icons and the flag.
		if(musicPlaying == true)
		{
			if (enable == true)
				music.Play();
			else
				music.Stop();
		}
	
		bool musicDisabled = GameSettings.GetFlag(GameSettings.Flag.MusicDisabled);

		if( musicDisabled == enable)
		{
			GameSettings.SetFlag (GameSettings.Flag.MusicDisabled, !enable);
			Persist.SaveSettings();
		}
	}
}
