/*
 * Runs a side-scrolling character that moves forward along +x on a Rigidbody. Update reads input
 * and the ground state left by the last physics step to decide jumps, bounces, glides, stun
 * recovery and splats, and keeps the Animator parameters in step with them. FixedUpdate calls
 * UpdatePhysics, which linecasts for ground, steers z between side walls, jump magnets and rails,
 * and eases x speed toward a target chosen by the ground's tag. The two loops share grounded,
 * groundHit and groundHitTagHash, so each frame's jump logic uses the latest fixed-step ground
 * result. Start must run first, since it caches the transform, Rigidbody, Animator and origXVel;
 * skin and helmet assets loaded there are unloaded in OnDestroy.
 */
using UnityEngine;

public class FlatPlayerController : MonoBehaviour
{
	const float jumpVel = 12f;
	const float defaultBounceVel = 16f;
	/// <summary>
	/// The ground linecast starts this far above the pivot, so a hit distance of exactly this value
	/// means the surface is level with the pivot.
	/// </summary>
	const float groundCheckDist = 1.1f;
	/// <summary>
	/// One 30 fps frame: a press this soon after leaving the ground still jumps, and a press this
	/// soon before landing jumps on the landing frame.
	/// </summary>
	const float JUMP_GRACE_TIME = 1f/30f;
	const float STUN_TIME = 1.2f;
	const float STUN_SPEED = 3f;
	const float GLIDE_VEL_Y_MAX = -3f;
	const float GLIDE_VEL_X_MIN = 2f;
	const float GLIDE_LIFT = 60f;
	const float GLIDE_DRAG = 4f;
	const float SPLAT_VEL = 2f;
	const float SPLAT_READY_VEL = 8f;
	const float PLAYER_RADIUS = 0.75f;
	/// <summary>
	/// Layers 2 and 12 are left out of the ground linecast; every other layer can count as ground.
	/// </summary>
	const int raycastLayerMask = ~(1<<2 | 1<<12);

	/// <summary>
	/// These are the tag names' hashes as the engine's old runtime computed them (TagHash), as
	/// printed by OutPutTagHash.
	/// </summary>
	const int TAG_SLOWER = -1815583090;
	/// <summary>
	/// Each value must equal TagHash of its tag name because UpdatePhysics compares them directly,
	/// so a renamed or new tag needs its constant regenerated.
	/// </summary>
	const int TAG_SLOW = 2580001;
	const int TAG_FAST = 2182268;
	const int TAG_FASTER = 2097162793;
	const int TAG_BOUNCE = 1995629224;
	const int TAG_SLIDE = 79973777;
	const int TAG_SKI = 83185;

	/// <summary>
	/// Set in both Awake and Start, so the most recently initialised controller wins.
	/// </summary>
	public static FlatPlayerController instance;

	public bool stopPlayer;
	/// <summary>
	/// Both force a target x speed of 0, braking at 20 or 55 per second squared; killPlayer is
	/// checked second, so its braking wins when both are set.
	/// </summary>
	public bool killPlayer;

	public float xVelocitySlower = .5f;
	public float xVelocitySlow = .75f;
	public float xVelocity = 2f;
	public float xVelocityFast = 2;
	public float xVelocityFaster = 3;

	public float zForce = 2;
	public float maxZVelocity = 4;
	/// <summary>
	/// Side walls sit at ±(maxZPosition − PLAYER_RADIUS), which is ±9.25 with the defaults.
	/// </summary>
	public float maxZPosition = 10;

	public bool reverseFacing;

	public LookAt headTracker;
	public Transform playerMesh;
	public Transform pickupMagnetTarget;
	public ParticleSystem fartEmitter;

	public bool tilt;

	float lastXPosition;

	bool grounded;
	/// <summary>
	/// Starts true so the first physics step may snap down onto nearby ground.
	/// </summary>
	bool groundedLastUpdate = true;
	float lastGroundedTime;
	RaycastHit groundHit;

	/// <summary>
	/// 0 while airborne, which sends UpdatePhysics to its airborne speed branch.
	/// </summary>
	public int groundHitTagHash;

	float lastTilt;
	float smoothedTiltVel;

	Vector3 meshUp = Vector3.up;

	float lastMisJumpTime;

	public float SPEED_BOOST = 1.5f;
	public float SPEED_BOOST_TIME = 3.5f;
	float speedBoostUntil;

	Rigidbody physics;

	/// <summary>
	/// Base forward speed after the gem bonus. It is the reference for stun knockback, steering
	/// scale, the boost cap and the glide drag floor, because xVelocity is overwritten on every
	/// physics step.
	/// </summary>
	float origXVel;

	float pickupMagnetRange = 3f;

	public ParticleSystem deathParticles;
	public bool isDead;
	public Material burntSkin;

	public float stunned;

	public AudioClip[] jumpSounds;
	public AudioClip[] hitSounds;
	public AudioClip[] deathSounds;

	Transform xForm;

	Animator animator;

	bool runningAnimState;
	bool glidingAnimState; 
	bool airTimeAnimState;
	bool stunnedAnimState;
	bool skiingAnimState;

	int runHashID;
	int runFastHashID;
	int glideHashID;
	int airTimeHashID;
	int jumpHashID;
	int bounceHashID;
	int stunnedHashID;
	int splatHashID;
	int skiHashID;

	Material skin;
	Mesh helmet;
	Material helmetMat;

	/// <summary>
	/// Counts Update calls since x speed was last at least SPLAT_READY_VEL. Starting at 3 means no
	/// splat can fire before the player has first run fast.
	/// </summary>
	int splatReady = 3;

	public bool IsGrounded()
	{
		return grounded;
	}

	void Awake()
	{
		instance = this;
	}

	// string.GetHashCode as the engine's old runtime computed it.
	static int TagHash(string s)
	{
		int h = 0;
		// Example with "Ski": 83, then 83·31+107 = 2680, then 2680·31+105 = 83185, which is
		// TAG_SKI. Int overflow wraps in C#'s default unchecked context.
		foreach(char c in s) h = 31 * h + c;
		return h;
	}

	void OutPutTagHash()
	{
		string[] tags = new string[] {
			"Slower",
			"Slow",
			"Fast",
			"Faster",
			"Bounce",
			"Slide",
			"Ski"
		};

		string totalString = string.Empty;
		foreach(string s in tags)
		{
			// Each output line has the const declaration form, so it can be pasted over the
			// constants above.
			totalString += "public const int " + s + " = " + TagHash(s) + ";\n";
		}

		Debug.Log(totalString);
	}

	void Start()
	{
		xForm = this.transform;

		instance = this;

		physics = GetComponent<Rigidbody>();

		animator = transform.GetComponentInChildren<Animator>();
		animator.speed = 1f;

		runHashID = Animator.StringToHash("Run");
		runFastHashID = Animator.StringToHash("RunFast");
		jumpHashID = Animator.StringToHash("Jump");
		bounceHashID = Animator.StringToHash("Bounce");
		airTimeHashID = Animator.StringToHash("AirTime");
		glideHashID = Animator.StringToHash("Glide");
		stunnedHashID = Animator.StringToHash("Stunned");
		splatHashID = Animator.StringToHash("Splat");
		skiHashID = Animator.StringToHash("Ski");

		// The bonus must be added before origXVel is captured so the base speed includes it.
		if(GameManager.instance.T1_GemAllCollected_ACL)
		{
			xVelocitySlower     += 1;
			xVelocitySlow     	+= 1;
			xVelocityFast       += 1;
			xVelocityFaster     += 1;
			xVelocity			+= 1;
		}

		origXVel = xVelocity;

		// Seeds the distance tracker so the first physics step adds about zero.
		lastXPosition = physics.position.x;

		isDead = false;

		ApplySkin();
		ApplyHelmet();

		// Magnet range is 3 by default and 6 with the magnetic helmet; the gem bonus is then added
		// to either.
		if(GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Magnetic)
		{
			pickupMagnetRange = 6f;
		}

		if(GameManager.instance.T3_GemAllCollected_MAG)
		{
			pickupMagnetRange += GameManager.instance.T3_Collectable_Bonus;
		}
	}

	void OnDestroy()
	{
		FreeSkin();
		FreeHelmet();
	}

	public void ApplyBurntSkin()
	{
		// Every renderer under the body gets the burnt material, not just the main skin, and the
		// helmet assets are then released.
		Transform p = this.transform.FindChild("Mesh_Root/RotationOffset/PL_Dodo");
		foreach(MeshRenderer mr in p.GetComponentsInChildren<MeshRenderer>())
		{
			mr.material = burntSkin;
		}

		FreeHelmet();
	}

	void ApplySkin()
	{
		int s = GameData.GetCurrentSkin();
		skin = Resources.Load<Material>(LevelData.GetResourcePath_SkinMat(s));
		Transform p = transform.FindChild("Mesh_Root/RotationOffset/PL_Dodo");
		MeshRenderer[] mrs = p.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < mrs.Length; i++)
		{
			// Only renderers whose shared material is named PL_Dodo_Main take the skin; the rest
			// keep their materials.
			if(mrs[i].sharedMaterial!=null && mrs[i].sharedMaterial.name.Equals("PL_Dodo_Main"))
			{
				mrs[i].material = skin;
			}
		}
	}

	void FreeSkin()
	{
		// The null check and the reset below make a second call harmless.
		if(skin == null)
		{
			return;
		}
		Resources.UnloadAsset(skin);
		skin = null;
	}

	void ApplyHelmet()
	{
		int h = GameData.GetCurrentHelmet();
		// With no helmet nothing is loaded, and FreeHelmet finds null fields.
		if(h == (int)LevelData.Helmet.None)
		{
			return;
		}
		Transform p = transform.FindChild("Mesh_Root/RotationOffset/PL_Dodo/PL_Dodo_Neck/PL_Dodo_Head/Helmet_ref");
		helmet = Resources.Load<Mesh>(LevelData.GetResourcePath_HelmetMesh(h));
		p.GetComponent<MeshFilter>().mesh = helmet;
		helmetMat = Resources.Load<Material>(LevelData.GetResourcePath_HelmetMat(h));
		p.GetComponent<MeshRenderer>().material = helmetMat;
	}

	void FreeHelmet()
	{
		if(helmet != null)
		{
			Resources.UnloadAsset(helmet);
			helmet = null;
		}
		if(helmetMat != null)
		{
			Resources.UnloadAsset(helmetMat);
			helmetMat = null;
		}
	}

	public void Boost()
	{
		// Restarts the window from now rather than adding to a running boost. UpdatePhysics
		// compares this end time with Time.fixedTime.
		speedBoostUntil = Time.time + SPEED_BOOST_TIME;

		if(GameManager.instance.T2_GemAllCollected_BST)
		{
			speedBoostUntil += GameManager.instance.T2_Collectable_Bonus;
		}

		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.SpeedBoost);

		if(GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Novelty)
		{
			instance.fartEmitter.Play();
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.LongFart);
		}
		else
		{
			AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.DooDoo);
		}

		var ast = GetComponent<ActivateSpeedTrails>();
		if(ast)
		{
			ast.ActivateTrails();
		}
	}

	void Die()
	{
		Analytics.LevelEvent("Died");
		GameManager.instance.FailedLevel(1.5f, 1.5f);
	}

	void Stun()
	{
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Hit);
		AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.HurtLong);
		CameraController.instance.Shake(0.5f, 3f);
		stunned = STUN_TIME;
		// Knocks the player backward and up. With origXVel 3 the velocity becomes (−3, 2.4, z).
		physics.velocity = new Vector3(-origXVel * 1f, origXVel * 0.8f, physics.velocity.z);
		if(headTracker.target)
		{
			headTracker.enabled = false;
		}
		animator.SetBool(stunnedHashID, true);
		stunnedAnimState = true;

		int levelCoins = GameData.GetLevelCoinCount();
		if(levelCoins > 0)
		{
			// At most 10 coins are lost: with 25 the player loses 10, with 4 all 4.
			int coinLose = Mathf.Min(10, levelCoins);
			CoinSpawner.instance.SpawnCoins(xForm.position, coinLose);
			GameData.AddCoins(-coinLose);
		}
	}

	void Update ()
	{
		// Input keeps polling even after death, because this runs before the isDead check.
		PlayerInput.Update();

		if(isDead)
		{
			return;
		}

		bool jump = PlayerInput.GetAction();
		// Uses the tag hash from the latest physics step, so a bounce pad acts as soon as
		// UpdatePhysics has found it.
		bool groundHitBounce = groundHitTagHash == TAG_BOUNCE;
		float bounceVel = jumpVel;
		bool glideInput = PlayerInput.GetActionHeld();

		if(groundHitBounce)
		{
			var bp = groundHit.transform.GetComponent<BouncePad>();
			if(bp)
			{
				bounceVel = bp.bounceVel;
				if(bp.playSoundOnBounce)
				{
				 // Only on the frame that gives the bounce, as the pad's own sound is limited.
				 if(GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Novelty && physics.velocity.y < bounceVel - 1f)
					{
						fartEmitter.Play();
						AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.LongFart);
					}

				bp.PlaySound();

				}
				bp.Animate();
			}
			else
			{
				bounceVel = defaultBounceVel;
			}
		}

		if(stunned > 0f)
		{
			jump = false;
		}

		if(jump)
		{
			// Coyote time: a press counts if the player is grounded now or was grounded within
			// JUMP_GRACE_TIME.
			jump = grounded || Time.unscaledTime - lastGroundedTime < JUMP_GRACE_TIME;
			if(!jump)
			{
				// Records the missed press so a landing shortly after can still turn it into a
				// jump.
				lastMisJumpTime = Time.unscaledTime;
			}
		}

		bool glideAnim = false;
		bool airTimeAnim = false;
		bool groundHitSki = groundHitTagHash == TAG_SKI;

		if(grounded)
		{
			lastGroundedTime = Time.unscaledTime;
			// Fires only on the landing frame itself, when groundedLastUpdate is still false.
			if(!groundedLastUpdate && Time.unscaledTime - lastMisJumpTime < JUMP_GRACE_TIME)
			{
				jump = true;
			}
			
		}
		else
		{
			// Gliding needs a fall of at least 3 per second, the action held, and forward speed of
			// at least 2.
			if(physics.velocity.y <= GLIDE_VEL_Y_MAX)
			{
				if(glideInput && physics.velocity.x >= GLIDE_VEL_X_MIN)
				{
					Vector3 glideVel = physics.velocity;
					// Lift slows the fall but never past −3. Example: vy −10 with dt 0.02 gives
					// −8.8, and later steps stop at −3.
					glideVel.y = Mathf.Min(glideVel.y + GLIDE_LIFT * Time.deltaTime, GLIDE_VEL_Y_MAX);
					if(glideVel.x > origXVel)
					{
						// Gliding bleeds excess forward speed at 4 per second, down to the base
						// speed and no lower.
						glideVel.x = Mathf.Max(glideVel.x - GLIDE_DRAG * Time.deltaTime, origXVel);
					}
					physics.velocity = glideVel;
					glideAnim = true;
				}

				airTimeAnim = true;
			}
			else if(physics.velocity.y < physics.velocity.x * 0.25f)
			{
				airTimeAnim = true;
			}
		}

		if(jump || groundHitBounce)
		{
			// This gate keeps a pad touched on several frames, or a repeated press, from
			// re-launching while the player already rises near bounceVel.
			if(physics.velocity.y < bounceVel - 1f)
			{
				physics.velocity = new Vector3(physics.velocity.x, bounceVel, physics.velocity.z);
				// Clearing these here makes the animation updates below treat the player as
				// airborne on this same frame.
				grounded = false;
				groundHitSki = false;
				glideAnim = false;
				airTimeAnim = false;
				animator.SetTrigger(jump ? jumpHashID : bounceHashID);

				if (jump)
				{
					if (GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Novelty)
					{
						fartEmitter.Play();
						AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.ShortFart);
					}
					else
					{
						AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Jump);
					}
				}
			}
		}

		Pickup.MagnetizeTo(pickupMagnetTarget.position, pickupMagnetRange);

		if(grounded && !groundHitSki)
		{
		   // RunFast blends from 0 at vx 5 to 1 at vx 30.6; vx 17.8 gives 0.5.
		   animator.SetFloat(runFastHashID, Mathf.Clamp01((physics.velocity.x - 5f) / 25.6f));
		}


		if(!groundHitSki && grounded != runningAnimState)
		{
			animator.SetBool(runHashID, grounded);
			runningAnimState = grounded;

		}

		// Entering or leaving ski ground always clears Run; normal running resumes through the
		// check above on a later frame.
		if(groundHitSki != skiingAnimState)
		{
			animator.SetBool(skiHashID, groundHitSki);
			skiingAnimState = groundHitSki;
			runningAnimState = false;
			animator.SetBool(runHashID, false);
			
		}
		if(glideAnim != glidingAnimState)
		{
			animator.SetBool(glideHashID, glideAnim);
			glidingAnimState = glideAnim;
		}

		if(airTimeAnim != airTimeAnimState)
		{
			animator.SetBool(airTimeHashID, airTimeAnim);
			airTimeAnimState = airTimeAnim;
		}

		// Stun animation ends once at most 0.15 s of stun remains and the backward speed has eased
		// to no worse than −6.
		if(stunnedAnimState && stunned <= 0.15f)
		{
			if((physics.velocity.x >= -STUN_SPEED * 2f))
			{
				if(headTracker.target)
				{
					headTracker.enabled = true;
				}
				animator.SetBool(stunnedHashID, false);
				stunnedAnimState = false;
			}
		}

		// Splat fires when speed falls to SPLAT_VEL or below within three Update calls of a frame
		// at SPLAT_READY_VEL or above. Example: vx 9 on one frame, then 1 on the next.
		if(splatReady <= 2)
		{
			if(physics.velocity.x <= SPLAT_VEL && !stunnedAnimState)
			{
				CameraController.instance.Shake(0.5f, 0.25f);
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.Hit);
				AudioManager.instance.PlaySoundEffect(AudioManager.SoundType.HurtShort);
				animator.SetTrigger(splatHashID);
				splatReady = 3;
			}
		}

		if(physics.velocity.x >= SPLAT_READY_VEL)
		{
			splatReady = 0;
		}
		else
		{
			splatReady++;
		}

		// The next Update uses this for its landing check, and UpdatePhysics uses it for its
		// snap-down check.
		groundedLastUpdate = grounded;
	}

	void UpdatePhysics()
	{
		float dir = 0;

		if(stunned <= 0f)
		{
			dir = PlayerInput.GetDirection();
		}

		Vector3 vel = physics.velocity;
		Vector3 pos = physics.position;

		Vector3 xFormPos = xForm.position;

		bool newGrounded = Physics.Linecast(xFormPos + Vector3.up * groundCheckDist, xFormPos - Vector3.up * groundCheckDist, out groundHit, raycastLayerMask);

		// Hits can be up to twice groundCheckDist away, but only surfaces at or above the pivot
		// count as ground here.
		grounded = newGrounded && groundHit.distance <= groundCheckDist;

		//ground detection improvement
		float groundTanLim = Mathf.Min(0.25f, -groundHit.normal.x / groundHit.normal.y);
		//you can't move up on a curve going this slowly
		if(grounded==false && groundedLastUpdate == true)
		{
			// Snaps the player back onto ground just left when the surface lies at most 0.3 below
			// the pivot and the flight path is under 0.333 steeper than the slope. Example: vx 10,
			// vy 2 over a slope of −0.1 gives 0.3, so it snaps.
			if(newGrounded && groundHit.distance - groundCheckDist < 0.3f)
			{
				float tan = vel.y / vel.x;
				if(tan - groundTanLim < 0.333f)
				{
					pos.y -= groundHit.distance - groundCheckDist;
					grounded = true;
				}
			}
		}
		//now make sure you're stuck into ground a little bit if present

		groundHitTagHash = grounded && groundHit.transform ? TagHash(groundHit.transform.tag) : 0;

		RaycastHit rch1 = new RaycastHit();
		// Two short probes, angled forward to the left and right, on all layers, detect side walls
		// for the z clamps below.
		Vector3 origin1 = xFormPos + new Vector3(0f, 0.4f, 0.65f);
		Vector3 dest1 = xFormPos + new Vector3(0.5f, 0.45f, 0.85f);
		bool hit1 = Physics.Linecast(origin1, dest1, out rch1, -1);

		RaycastHit rch2 = new RaycastHit();
		Vector3 origin2 = xFormPos + new Vector3(0f, 0.4f, -0.65f);
		Vector3 dest2 = xFormPos + new Vector3(0.5f, 0.45f, -0.85f);
		bool hit2 = Physics.Linecast(origin2, dest2, out rch2, -1);

		// Steering scales with speed but never drops below normal: at twice origXVel the z limit
		// doubles.
		float speedIndex = Mathf.Max(1f, vel.x / origXVel);

		vel.z = dir * maxZVelocity * speedIndex;

		if(hit1)
		{
			// Only walls facing −z by at least 45° limit steering. For a normal (0.6, 0, −0.8), vz
			// is capped at 0.75·vx so the player slides along the wall instead of into it.
			if(rch1.normal.z <= -0.7071f)
			{
				float min = -rch1.normal.x / rch1.normal.z;
				vel.z = Mathf.Min(vel.z, vel.x * min);
			}
		}
		if(hit2)
		{
			if(rch2.normal.z >= 0.7071f)
			{
				float max = -rch2.normal.x / rch2.normal.z;
				vel.z = Mathf.Max(vel.z, vel.x * max);
			}
		}

		Vector3 railPoint;
		float railSlope;

		if(!grounded)
		{
			// Predicts the ballistic height at each magnet's x. Within 5 units, it estimates when
			// the arc reaches the magnet's height and bends vz so the landing z falls inside the
			// magnet's z half-depth, less the player radius. The first magnet that fits wins.
			JumpMagnet[] jms = JumpMagnet.GetMagnets(xForm.position.x);
			foreach(JumpMagnet jm in jms)
			{
				Vector3 jmPos = jm.transform.position;
				Vector3 jmDiff = jmPos - xFormPos;
				float timeToMagnetX = jmDiff.x / vel.x;
				float nextYPosIfNoBounce = pos.y + vel.y * timeToMagnetX +
					0.5f * Physics.gravity.y * timeToMagnetX * timeToMagnetX;
				// Positive means the arc passes below the magnet.
				float heightGapToMagnet = jmPos.y - nextYPosIfNoBounce;

				if(Mathf.Abs(heightGapToMagnet) < 5f)
				{
					Vector2 area = jm.xzArea * 0.5f;
					area.y -= PLAYER_RADIUS; //a radius for the player
					float vYFuture = vel.y + Physics.gravity.y * timeToMagnetX;
					// One linear correction: the height gap divided by the vertical speed at the
					// magnet's x.
					float timeToMagnetAdded = timeToMagnetX + heightGapToMagnet / vYFuture;
					if(timeToMagnetAdded <= 0f) //already passed
					{
						continue; //skip checks
					}

					// Offset from the magnet's centre in x at the corrected time; the steering is
					// kept only if this is inside the half-width plus the radius.
					float xFuture = vel.x * timeToMagnetAdded - jmDiff.x;
					float absXFuture = Mathf.Abs(xFuture);
					if(absXFuture < area.x + PLAYER_RADIUS)
					{
						float zFuture = vel.z * timeToMagnetAdded;
						float zFutureClamp = Mathf.Clamp(zFuture,
							jmDiff.z - area.y, jmDiff.z + area.y);
						float newVZ = zFutureClamp / timeToMagnetAdded;
						// Held to the same z limit as player input.
						vel.z = Mathf.Clamp(newVZ, -maxZVelocity * speedIndex, maxZVelocity * speedIndex);
						break;
					}
				}

			}
		}
		else if(RailGroup.GetRail(pos, out railPoint, out railSlope))
		{
			// On a rail, vz follows the rail's slope and pulls back toward it at 2 per unit of
			// offset; 0.5 off the rail adds 1.
			float zDiff = (railPoint.z - pos.z) * 2f;
			vel.z = vel.x * railSlope + zDiff;
		}

		if(pos.z >= maxZPosition - PLAYER_RADIUS)
		{
			vel.z = Mathf.Min(0f, vel.z);
			pos.z = maxZPosition - PLAYER_RADIUS;
		}
		if(pos.z <= -maxZPosition + PLAYER_RADIUS)
		{
			vel.z = Mathf.Max(0f, vel.z);
			pos.z = -maxZPosition + PLAYER_RADIUS;
		}

		{
			// On ground, vy is kept at least vx times the slope. Example: tangent 0.25 and vx 8
			// keep vy at 2 or more, so the player climbs instead of sinking.
			float groundTanMin = vel.x * groundTanLim;
			if (grounded)
			{
				//don't let yVelocity get less than area allows
				if(vel.y < groundTanMin)
				{
					vel.y = groundTanMin;
				}

				if(groundHit.distance < groundCheckDist)
				{
					// Pushes the pivot up to the surface when it has sunk below it.
					pos.y += groundCheckDist - groundHit.distance;
				}
			}
			{
				bool slowerGround = false;
				bool fasterGround = false;
				if(stunned > 0f)
				{
					xVelocity = STUN_SPEED;
					// The stun counts down only in fixed steps, so 1.2 s covers 60 steps at 0.02.
					stunned -= Time.fixedDeltaTime;
				}
				else if(groundHitTagHash != 0)
				{
					// Any tag, including untagged ground, first resets the target to base; the
					// cases below then override it. Bounce keeps the current speed.
					xVelocity = origXVel;

					switch(groundHitTagHash)
		            {
		                case TAG_SLOWER:
		                    xVelocity = xVelocitySlower;
		                    slowerGround = true;
		                    break;
		                case TAG_SLOW:
		                    xVelocity = xVelocitySlow;
		                    slowerGround = true;
		                    break;
		                case TAG_FAST:
		                    xVelocity = xVelocityFast;
		                    fasterGround = true;
		                    break;
		                case TAG_FASTER:
		                    xVelocity = xVelocityFaster;
		                    fasterGround = true;
		                    break;
		                case TAG_SKI:
		                    xVelocity = xVelocityFaster;
		                    fasterGround = true;
		                    break;
		                case TAG_BOUNCE:
		                    xVelocity = vel.x;
		                    break;
		                case TAG_SLIDE:
		                    break;
						default:
		                    break;
		            }
				}
				else
				{
					// In the air the current speed is kept, so there is no drag, but it never
					// targets less than xVelocitySlower.
					xVelocity = Mathf.Max(vel.x, xVelocitySlower);
				}

				if(Time.fixedTime <= speedBoostUntil)
				{
					// Boost multiplies the target by 1.5 but caps it at 1.5 × origXVel. With
					// origXVel 3 and a target of 4, 6 is capped to 4.5.
					xVelocity = Mathf.Min(xVelocity * SPEED_BOOST, origXVel * SPEED_BOOST);
				}

				float minAccel = -3f;
				float maxAccel = 15f;

				if(GameManager.instance.T1_GemAllCollected_ACL)
				{
					maxAccel += GameManager.instance.T1_Collectable_Bonus;
				}

				// Ground flags replace the limits outright, dropping the gem acceleration bonus.
				if(fasterGround)
				{
					minAccel = -3f;
					maxAccel = 20f;
				}
				if(slowerGround)
				{
					minAccel = -50f;
					maxAccel = 6f;
				}
				if(Time.fixedTime <= speedBoostUntil)
				{
					minAccel *= 0.5f;
					maxAccel *= 5f;
				}
				if(stopPlayer)
				{
					xVelocity = 0f;
					minAccel = -20f;
				}
				if(killPlayer)
				{
					xVelocity = 0f;
					minAccel = -55f;
				}
				float applyAccel = (xVelocity - vel.x) / Time.fixedDeltaTime;
				// Example: target 3, vx 2, dt 0.02 asks for 50 per second squared, which is
				// clamped to 15, so vx rises by 0.3.
				vel.x += Mathf.Clamp(applyAccel, minAccel, maxAccel) * Time.fixedDeltaTime;

				if (tilt)
				{
					// The 0.01 floor keeps Atan2 from flipping the heading when forward speed is
					// zero or negative.
					float angRef = Mathf.Max(0.01f, vel.x);
					float heading = Mathf.Atan2(vel.z, angRef) * Mathf.Rad2Deg;
					float tiltAng = 0f;

					float tiltVel = (heading - lastTilt) / Time.fixedDeltaTime;
					
					smoothedTiltVel = Mathf.Lerp(smoothedTiltVel, tiltVel, 1f/30f);

					lastTilt = heading;
					// Roll grows with the smoothed turn rate and forward speed; the Lerp above
					// blends 1/30 of the new rate into it per step.
					tiltAng = smoothedTiltVel * vel.x * 0.025f;

					if(reverseFacing)
					{
						heading += 180f;
					}

					Vector3 reqMeshUp = !grounded ? Vector3.up : groundHit.normal;
					if(glidingAnimState)
					{
						// While gliding, the mesh's up is perpendicular to the velocity in the xy
						// plane, so the body pitches along the trajectory.
						reqMeshUp.Set(-vel.y, vel.x, 0f);
						reqMeshUp.Normalize();
					}
					else if(!grounded && !airTimeAnimState)
					{
						var nextState = animator.GetNextAnimatorStateInfo(0);
						bool bounceInAnim = nextState.IsName("Bounce");
						var curState = animator.GetCurrentAnimatorStateInfo(0);
						bool bounceStillAnim = curState.IsName("Bounce");
						if(bounceInAnim || bounceStillAnim)
						{
							// The perpendicular plus the velocity itself, so the up vector leans
							// 45° toward the direction of travel.
							reqMeshUp.Set(vel.x - vel.y, vel.x + vel.y, 0f);
							reqMeshUp.Normalize();
						}
					}

					Vector3 diffMeshUp = reqMeshUp - meshUp;
					// Moves a fraction of 8·dt toward the target each step, 16% at dt 0.02.
					diffMeshUp *= Time.fixedDeltaTime * 8f; //careful multiplier can cause jank
					meshUp = (meshUp + diffMeshUp).normalized;
					// Applied right to left: yaw to the heading, then align up to meshUp, then
					// roll about x.
					playerMesh.rotation = Quaternion.AngleAxis(tiltAng, Vector3.right) *
						Quaternion.FromToRotation(Vector3.up, meshUp) *
						Quaternion.AngleAxis(-heading, Vector3.up);
				}
			}

			{
				float dx = pos.x - lastXPosition;
				// Steps whose x change is √10 (about 3.16) or more are not counted as distance,
				// but lastXPosition still follows them.
				if(dx * dx < 10f)
				{
					float dist = Mathf.Abs(dx);
					GameData.AddDistance(dist);
					if(skiingAnimState)
					{
						GameData.AddDistanceSkiing(dist);
					}
				}
				lastXPosition = pos.x;

				// Velocity and position are written back once, after every adjustment above.
				physics.velocity = vel;
				physics.position = pos;
			}
		}
	}

	void FixedUpdate()
	{
		if(isDead)
		{
			return;
		}

		UpdatePhysics();
	}
}
