/*
 * Moves a projectile straight ahead and deactivates it after lifeTime seconds or when it touches
 * any trigger. It plays a hit sound only when that trigger belongs to the Player.
 */
using UnityEngine;

public class Bullet : MonoBehaviour 
{
	private Transform xForm;
	public float speed = 1.0f;
	public float lifeTime = 3.0f;
	private float endTime;
	private GameObject thisGO;

	void OnEnable()
	{
		// Set on enable rather than in Start, so a bullet that is reactivated and reused gets a
		// fresh lifetime.
		endTime = Time.time + lifeTime;
	}

	void Start () 
	{
		xForm = transform;
	}
	
	// Update is called once per frame
	void Update () 
	{
		xForm.Translate( Vector3.forward * speed * Time.deltaTime);

		if(Time.time >= endTime)
		{
			gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Hit);
		}

		gameObject.SetActive(false);
	}
}
