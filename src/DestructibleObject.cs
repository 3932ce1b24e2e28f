using UnityEngine;
using System.Collections;

/// <summary>
/// Breaks on any trigger contact, but only when the Brick helmet is equipped.
/// </summary>
public class DestructibleObject : MonoBehaviour 
{
	public static bool destructibleHelmet;

	public ParticleSystem[] emitters;
	public GameObject[] objectsToEnable;
	public GameObject[] objectsToDisable;
	public AudioSource sound;
	public bool shakeCamera = true;
	
	public float lifeTimeAfterDestruct = 4.0f;
	public float shakeDuration = 1.0f;
	public float shakeIntensity = 1.0f;
	
	public float pitchMin = 0.5f;
	public float pitchMax = 1.5f;
	// Use this for initialization
	void Start () 
	{
		// Random pitch per object so repeated breaks do not sound identical.
		sound.pitch = Random.Range(pitchMin, pitchMax);
		// Read once per object at Start; a static, so every instance shares the last value read.
		destructibleHelmet = GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Brick;

	}

	IEnumerator Destruct()
	{ 
		// trigger camera shake
		if (shakeCamera)
		{
			CameraController.instance.Shake(shakeDuration, shakeIntensity);
		}
		// play sound and emitters
		sound.Play();
		for (int i = 0; i < emitters.Length; ++i)
		{
			emitters[i].Play();
		}
		// enable and disable objects
		for (int i = 0; i < objectsToEnable.Length; ++i)
		{
			objectsToEnable[i].SetActive(true);
		}
		for (int i = 0; i < objectsToDisable.Length; ++i)
		{
			objectsToDisable[i].SetActive(false);
		}
		// wait for life time to end
		yield return new WaitForSeconds(lifeTimeAfterDestruct);
		// destroy!
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Can start Destruct more than once if several triggers enter before destruction.
	/// </summary>
	void OnTriggerEnter( Collider _other )
	{
		if (destructibleHelmet)
		{
			StartCoroutine(Destruct());
		}
		
	}
}
