/*
 * Keeps a fixed pool of particle effects for each effect type, built once in Awake, and replays
 * them on request so no effect object is created during play. Awake instantiates every prefab into
 * its own array and parents each one under a single holder object. Other scripts reach the
 * component through the static instance and call CreateFX with a type, position and rotation.
 * CreateFX moves the next pooled effect of that type into place, plays it, and advances a per-type
 * index that wraps to zero, so instances are reused in rotation.
 */
using UnityEngine;

public class FXManager : MonoBehaviour
{
    /// <summary>
    /// None has no case in CreateFX, so requesting it does nothing.
    /// </summary>
    public enum FXType { None = 0, CavemanClub = 1, PickupPlus=2, SmallCoin = 3, Gem = 4, WaterSplash = 5, BoostPickup = 6, BlueCoin = 7 };

    /// <summary>
    /// Assigned in Awake, so CreateFX is only reachable through this field after that Awake has
    /// run; if a second FXManager wakes later, it replaces the first one here.
    /// </summary>
    public static FXManager instance;

    /// <summary>
    /// Sets the size of this type's pool in Awake. It must be at least 1 before CreateFX is asked
    /// for the type, because the array is then empty and the index starts at 0.
    /// </summary>
    public int numCavemanClubEffects;
    /// <summary>
    /// Slot that the next CreateFX call for this type will use; stays in the range 0 to count minus
    /// 1.
    /// </summary>
    private int cavemanClubEffectIndex = 0;
    public GameObject cavemanClubEffect;
    /// <summary>
    /// Filled once in Awake and never resized, so changing the count after Awake has no effect on
    /// the pool.
    /// </summary>
    private ParticleSystem[] cavemanClubEffects;

    public int numPickupPlusEffects;
    private int pickupPlusEffectIndex = 0;
    public GameObject pickupPlusEffect;
    private ParticleSystem[] pickupPlusEffects;

    public int numSmallCoinEffects;
    private int smallCoinEffectIndex = 0;
    public GameObject smallCoinEffect;
    private ParticleSystem[] smallCoinEffects;

    public int numPickupGemEffects;
    private int pickupGemEffectIndex = 0;
    public GameObject pickupGemEffect;
    private ParticleSystem[] pickupGemEffects;

    public int numWaterSplashEffects;
    private int WaterSplashEffectIndex = 0;
    public GameObject WaterSplashEffect;
    private ParticleSystem[] WaterSplashEffects;

    public int numBoostPickupEffects;
    private int BoostPickupEffectIndex = 0;
    public GameObject BoostPickupEffect;
    private ParticleSystem[] BoostPickupEffects;

    public int numBlueCoinEffects;
    private int blueCoinEffectIndex = 0;
    public GameObject blueCoinEffect;
    private ParticleSystem[] blueCoinEffects;

    void Awake()
    {
        instance = this;
        // Runtime parent that gathers every pooled effect under one object in the hierarchy.
        GameObject effectHolder = new GameObject();
        effectHolder.name = "FX_Pool";

        // create cavemanClub effects
        cavemanClubEffects = new ParticleSystem[numCavemanClubEffects];
        // This loop pattern repeats for each type below: instantiate the prefab at the origin,
        // take the ParticleSystem from the clone's root object, and parent the clone under the
        // holder. A prefab without a ParticleSystem on its root leaves a null entry in the array.
        for (int i = 0; i < numCavemanClubEffects; i++)
        {
            cavemanClubEffects[i] = ((GameObject)Instantiate(cavemanClubEffect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();
            cavemanClubEffects[i].gameObject.transform.parent = effectHolder.transform;
        }

        // create pickupPlus effects
        pickupPlusEffects = new ParticleSystem[numPickupPlusEffects];
        for (int i = 0; i < numPickupPlusEffects; i++)
        {
            pickupPlusEffects[i] = ((GameObject)Instantiate(pickupPlusEffect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();
            pickupPlusEffects[i].gameObject.transform.parent = effectHolder.transform;
        }

        // create smallCoin effects
        smallCoinEffects = new ParticleSystem[numSmallCoinEffects];
        for (int i = 0; i < numSmallCoinEffects; i++)
        {
            smallCoinEffects[i] = ((GameObject)Instantiate(smallCoinEffect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();
            smallCoinEffects[i].gameObject.transform.parent = effectHolder.transform;
        }

        // create gem effects
        pickupGemEffects = new ParticleSystem[numPickupGemEffects];
        for (int i = 0; i < numPickupGemEffects; i++)
        {
            pickupGemEffects[i] = ((GameObject)Instantiate(pickupGemEffect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();
            pickupGemEffects[i].gameObject.transform.parent = effectHolder.transform;
        }

        // create waterSplash effects
        WaterSplashEffects = new ParticleSystem[numWaterSplashEffects];
        for (int i = 0; i < numWaterSplashEffects; i++)
        {
            WaterSplashEffects[i] = ((GameObject)Instantiate(WaterSplashEffect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();
            WaterSplashEffects[i].gameObject.transform.parent = effectHolder.transform;
        }

        // create boost pickup effects
        BoostPickupEffects = new ParticleSystem[numBoostPickupEffects];
        for (int i = 0; i < numBoostPickupEffects; i++)
        {
            BoostPickupEffects[i] = ((GameObject)Instantiate(BoostPickupEffect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();
            BoostPickupEffects[i].gameObject.transform.parent = effectHolder.transform;
        }

        //create blue coin effects
        blueCoinEffects = new ParticleSystem[numBlueCoinEffects];
        for (int i = 0; i < numBlueCoinEffects; i++)
        {
            blueCoinEffects[i] = ((GameObject)Instantiate(blueCoinEffect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();
            blueCoinEffects[i].gameObject.transform.parent = effectHolder.transform;
        }
    }

    /// <summary>
    /// Reuses a pooled effect instead of instantiating one. Every case follows the same steps, and
    /// each type has its own array and index, so calls for one type never advance another type's
    /// rotation.
    /// </summary>
    public void CreateFX(FXType _type, Vector3 _pos, Quaternion _rot)
    {
        switch(_type)
        {
			case FXType.CavemanClub:
				// Position and rotation are set before Play, so the effect starts at the requested
				// place and orientation.
				cavemanClubEffects[cavemanClubEffectIndex].transform.position = _pos;
				cavemanClubEffects[cavemanClubEffectIndex].transform.rotation = _rot;
				cavemanClubEffects[cavemanClubEffectIndex].Play();
				cavemanClubEffectIndex++;
				// Wraps the index round-robin. With a count of 3, successive calls use slots 0, 1,
				// 2, 0, so the fourth call moves and replays the first instance even if it is
				// still playing.
				if (cavemanClubEffectIndex == numCavemanClubEffects) cavemanClubEffectIndex = 0;
				break;
			case FXType.PickupPlus:
				pickupPlusEffects[pickupPlusEffectIndex].transform.position = _pos;
				pickupPlusEffects[pickupPlusEffectIndex].transform.rotation = _rot;
				pickupPlusEffects[pickupPlusEffectIndex].Play();
				pickupPlusEffectIndex++;
				if (pickupPlusEffectIndex == numPickupPlusEffects) pickupPlusEffectIndex = 0;
				break;
			case FXType.SmallCoin:
				smallCoinEffects[smallCoinEffectIndex].transform.position = _pos;
				smallCoinEffects[smallCoinEffectIndex].transform.rotation = _rot;
				smallCoinEffects[smallCoinEffectIndex].Play();
				smallCoinEffectIndex++;
				if (smallCoinEffectIndex == numSmallCoinEffects) smallCoinEffectIndex = 0;
				break;
			case FXType.Gem:
				pickupGemEffects[pickupGemEffectIndex].transform.position = _pos;
				pickupGemEffects[pickupGemEffectIndex].transform.rotation = _rot;
				pickupGemEffects[pickupGemEffectIndex].Play();
				pickupGemEffectIndex++;
				if (pickupGemEffectIndex == numPickupGemEffects) pickupGemEffectIndex = 0;
				break;
			// Water splashes follow the same rotation; the pool size limits how many splashes can
			// show at once before the oldest one is reused.
			case FXType.WaterSplash:
				WaterSplashEffects[WaterSplashEffectIndex].transform.position = _pos;
				WaterSplashEffects[WaterSplashEffectIndex].transform.rotation = _rot;
				WaterSplashEffects[WaterSplashEffectIndex].Play();
				WaterSplashEffectIndex++;
				if (WaterSplashEffectIndex == numWaterSplashEffects) WaterSplashEffectIndex = 0;
				break;
			case FXType.BoostPickup:
				BoostPickupEffects[BoostPickupEffectIndex].transform.position = _pos;
				BoostPickupEffects[BoostPickupEffectIndex].transform.rotation = _rot;
				BoostPickupEffects[BoostPickupEffectIndex].Play();
				BoostPickupEffectIndex++;
				if (BoostPickupEffectIndex == numBoostPickupEffects) BoostPickupEffectIndex = 0;
				break;
			// Blue coins draw from their own pool, separate from the small coin pool, so the two
			// rotations advance independently.
			case FXType.BlueCoin:
				blueCoinEffects[blueCoinEffectIndex].transform.position = _pos;
				blueCoinEffects[blueCoinEffectIndex].transform.rotation = _rot;
				blueCoinEffects[blueCoinEffectIndex].Play();
				blueCoinEffectIndex++;
				// The comparison is with the inspector count, which matches the array length
				// because the array was sized from that count in Awake.
				if (blueCoinEffectIndex == numBlueCoinEffects) blueCoinEffectIndex = 0;
				break;
        }
    }
}
