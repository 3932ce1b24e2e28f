/*
 * Springs a bounce pad. Animate starts a sequence that waits, fires the animation trigger and
 * plays a sound, then blocks further triggers until delay plus resetDelay have passed. PlaySound
 * is a separate sound call limited by the same resetDelay.
 */
using UnityEngine;
using System.Collections;

public class BouncePad : MonoBehaviour 
{
	public float bounceVel = 16.0f;
	public Animator animator;
	public string animTriggerName = "Spring";
	public float delay = 0.25f;
	private bool triggered;
    public bool playSoundOnBounce = false;
	public AudioManager.SoundType soundEffect = AudioManager.SoundType.Bounce;
	public float resetDelay = 0.5f;
    private float nextPlayTime = 0.0f;

	private IEnumerator DelaySpring()
	{
        triggered = true;

		yield return new WaitForSeconds(delay);

		if(animator && string.IsNullOrEmpty(animTriggerName) == false)
		{
			animator.SetTrigger(animTriggerName);
		}

        // The Novelty helmet replaces the pad sound with a fart effect.
        if (GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Novelty)
        {
            FlatPlayerController.instance.fartEmitter.Play();
            AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.LongFart);
        }
        else
        {
            AudioManager.instance.PlaySoundEffect(soundEffect);
        }

		yield return new WaitForSeconds(resetDelay);

		triggered = false;
	}

	public void Animate()
	{
		// Ignored while a spring sequence is running, or when there is no animator or no trigger
		// name.
		if(!triggered && animator && string.IsNullOrEmpty(animTriggerName) == false)
		{
			StartCoroutine(DelaySpring());
		}
	}

    public void PlaySound()
    {
        // Plays at most one sound every resetDelay seconds.
        if (Time.time > nextPlayTime)
        {
            
            AudioManager.instance.PlaySoundEffect(soundEffect);
            nextPlayTime = Time.time + resetDelay;
        }

    }
}
