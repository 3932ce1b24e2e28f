/*
 * Starts an Animator state at a fixed or random normalized time, and starts it again each time the
 * object is re-enabled, so copies of one animation can run out of step.
 */
using UnityEngine;

public class AnimationTimeOffset : MonoBehaviour 
{
	public int layerIndex;
	public float time;
	public bool randomTime = true;
	public string stateName;
	public float playbackSpeed = 1.0f;

	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
		animator.speed = playbackSpeed;
	}

	void Start () 
	{
		if(randomTime)
		{
			animator.Play(stateName, layerIndex, Random.Range(0.0f, 1.0f));
		}
		else
		{
			animator.Play(stateName, layerIndex, time);
		}
	}

	/// <summary>
	/// On first activation this runs before Start, so the state is played twice and the offset
	/// chosen in Start is the one kept.
	/// </summary>
	void OnEnable()
	{
		if(randomTime)
		{
			animator.Play(stateName, layerIndex, Random.Range(0.0f, 1.0f));
		}
		else
		{
			animator.Play(stateName, layerIndex, time);
		}
	}
}
