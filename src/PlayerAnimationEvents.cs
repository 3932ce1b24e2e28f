/*
 * Animation event hook that plays the footstep sound through AudioManager.
 */
using UnityEngine;


public class PlayerAnimationEvents : MonoBehaviour {

    public void FootStep()
    {
        AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.FootStep);
    }

}
