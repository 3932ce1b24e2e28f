/*
 * Attacks the player on trigger contact: a qualifying enter or stay pauses patrol, sets the Bash
 * animation trigger and turns toward the player in AttackIn. Impact then stops the mover and
 * patrol, plays club FX, sends Stun to the target and records the hit. AttackOut then turns back
 * to the pre-attack rotation over bashTime and resumes movement. The attacking flag stays set from
 * attack start until AttackOut ends, which blocks new attacks and the idle facing in Update.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Turns toward the player and swings at them on trigger contact; the Invisible helmet makes the
/// player immune to attacks and stops facing.
/// </summary>
public class Enemy : MonoBehaviour 
{
	//Enemies
	public enum EnemyType
	{
		Generic = 0,   	// 0
		ManEaterPlant,  // 1
		SabreTooth,	 	// 2			
		MountainGoat,  	// 3  
		MayanBird,	   	// 4
		Scorpion,	 	// 5   
		TRex,			// 6
		JurrasicMan,	// 7  
		CretaciousMan,	// 8	
		CaveMan,		// 9
		MayanMan,		// 10
		Bear,           // 11
		/// <summary>
		/// Count is 12, one past Bear; the aliases after it reuse existing values, so they leave it
		/// unchanged.
		/// </summary>
		Count,
		// Names of existing slots, read by GameData.CheckStaticAchievements.
		Plant = ManEaterPlant, Cat = SabreTooth, Bunny = MountainGoat, Penguin = Generic, Skunk = Generic,
	};

	private const float TURN_IN_TIME = 0.1f; 

   	public Transform transformToRotate;
	public int hits;
	public bool onlyHitOnce = true;
	/// <summary>
	/// This is the minimum gap between attack starts: an attack at t = 10 allows the next one only
	/// after 12.75, and only once attacking is false.
	/// </summary>
	float attackDelay = 2.75f;
	float nextAttackTime = 0.0f;

	public bool snapToFace;
	public float bashTime = 1.0f;
	public bool yFace = false;
	public float yFaceRate = 1.75f;


	public Transform FX_pos;
	public AudioManager.SoundType attackSound;

	public EnemyPatrol patrol;
	OscillatingMover myMover;
	public Animator animator;
	bool attacking = false;


	Transform thisTransform;
	Transform playerTransform;
	Quaternion startRot;

	GameObject target;
	public Enemy.EnemyType type;
	
	// Use this for initialization
	void Start () 
	{
		// find reference if not manually assigned
		if (!animator)
		{
			animator = GetComponent<Animator>();
		}
		myMover = GetComponent<OscillatingMover>();
		playerTransform = FlatPlayerController.instance.playerMesh;
		thisTransform = transform;
		startRot = thisTransform.rotation;

		if (!transformToRotate)
		{
			transformToRotate = thisTransform;
		}

		if (GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Invisible)
		{
			yFace = false;
		}

	}

	/// <summary>
	/// Enter attacks as soon as the player arrives, and OnTriggerStay attacks a player who stays in
	/// range after the cooldown.
	/// </summary>
	void OnTriggerEnter( Collider other )
	{ 
		if (other.tag != "Player")
		{
			return;
		}

		// hits counts attacks started, so with onlyHitOnce no new attack starts while hits is
		// above 0.
		if (onlyHitOnce && hits > 0)
		{
			return;
		}

		if (GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Invisible)
		{
			return;
		}

		if (Time.time > nextAttackTime && !attacking)
		{
			// enemy can no longer patrol and instead plays a bash animation
			if (patrol)
			{
				patrol.paused = true;
			}
			attacking = true;
			animator.SetTrigger("Bash");
			target = other.gameObject;
			StartCoroutine(AttackIn());
			hits ++;
			nextAttackTime = Time.time + attackDelay;
		}
	}

	void OnTriggerStay( Collider other )
	{
		if (other.tag != "Player")
		{
			return;
		}
		
		if (onlyHitOnce && hits > 0)
		{
			return;
		}

		if (GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Invisible)
		{
			return;
		}
		
		if (Time.time > nextAttackTime && !attacking)
		{
			// enemy can no longer patrol and instead plays a bash animation
			if (patrol)
			{
				patrol.paused = true;
			}
			attacking = true;
			animator.SetTrigger("Bash");
			target = other.gameObject;
			StartCoroutine(AttackIn());
			hits ++;
			nextAttackTime = Time.time + attackDelay;
		}
	}

	public void Impact()
	{
		// enemy is stopped and begins moving back into the starting position
		if (myMover)
		{
			myMover.enabled = false;
		}
		// enemy can no longer patrol
		if (patrol)
		{
			patrol.paused = true;
		}
		// instantiate the impact FX
		if (FXManager.instance)
		{
			FXManager.instance.CreateFX(FXManager.FXType.CavemanClub, FX_pos.position, FX_pos.rotation);
		}
		// SendMessage needs a Stun receiver on the target's GameObject.
		target.SendMessage("Stun");
		GameData.AddEnemyHit(type);
		StartCoroutine(AttackOut());
	}

	IEnumerator AttackIn()
	{
		// This is reset on each attack, so AttackOut returns to the rotation held when this attack
		// began, not the rotation from Start.
		startRot = transformToRotate.rotation;
		Quaternion _bashRot = Quaternion.LookRotation(target.transform.position - transformToRotate.position);
		float _turnStart = Time.time;
		// With snapToFace set, the loop is skipped and the LookAt below faces the target at once.
		while (Time.time < _turnStart + TURN_IN_TIME && !snapToFace)
		{
			float _perc = (Time.time - _turnStart) / TURN_IN_TIME;
			transformToRotate.rotation = Quaternion.Lerp(startRot, _bashRot, _perc);
			yield return new WaitForEndOfFrame();
		} 
		transformToRotate.LookAt(target.transform);
		// Only yaw is kept, so the enemy stays upright even when the target is higher or lower.
		transformToRotate.localEulerAngles = new Vector3(0.0f, transformToRotate.localEulerAngles.y, 0.0f);
		yield return null;
	}

	IEnumerator AttackOut()
	{
		AudioManager.instance.PlaySoundEffect(attackSound);
		Quaternion _bashRot = transformToRotate.rotation;
		float _turnStart = Time.time;
		while (Time.time < _turnStart + bashTime)
		{ 
			float _perc = (Time.time - _turnStart) / bashTime;
			transformToRotate.rotation = Quaternion.Lerp(_bashRot, startRot, _perc);
			yield return new WaitForEndOfFrame();
		} 
		// The rotation is set exactly here because the last loop step stops short of 1.
		transformToRotate.rotation = startRot;
		
		if (myMover)
		{
			myMover.enabled = true;
		}
		if (patrol)
		{
			patrol.paused = false;
		}
		attacking = false;
		target = null;
	}

	void Update()
	{
		if (yFace && !attacking)
		{
			Quaternion _tempQ = Quaternion.LookRotation(playerTransform.position - transformToRotate.position);
			// Each frame turns a fraction deltaTime × yFaceRate of the remaining angle, about 0.03
			// at 60 fps with the default 1.75, so the turn eases out.
			transformToRotate.rotation = Quaternion.Lerp(transformToRotate.rotation, _tempQ, Time.deltaTime * yFaceRate);
			transformToRotate.localEulerAngles = new Vector3(0.0f, transformToRotate.localEulerAngles.y, 0.0f);
		}
	}
}
