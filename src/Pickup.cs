/*
 * Handles collectible pickups. Spawn can launch a pickup along an arc; once a Player-tagged
 * collider enters its trigger, Collect plays a sound and an effect, grants the reward and
 * deactivates the object. While enabled, small and large coins register in the static coins list,
 * which MagnetizeTo queries to pull nearby coins toward a point. They also join visibleCoins while
 * their first child reports being visible. The isTrackedCoin and isVisibleCoin flags keep each
 * coin in each list at most once and let OnDisable and OnDestroy remove it.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class Pickup : MonoBehaviour
{
    /// <summary>
    /// Collectible values start at 64 so that Collect can subtract 64 to index the per-type tables;
    /// any value below 64 is ignored by Collect.
    /// </summary>
    public enum PickupType : byte
    {
        None = 0,

        // ending byte in range 64-127
        CoinSmall = 64,
        CoinLarge = 65,
        SpeedBoost = 66,
        Gem = 67,
        CoinBlue = 68
    }

    private const float SPAWN_TIME = 0.85f;

    /// <summary>
    /// Indexed by pickupType - 64 (CoinSmall 0, CoinLarge 1, SpeedBoost 2, Gem 3, CoinBlue 4), so
    /// these entries must stay in enum order.
    /// </summary>
    static private AudioManager.SoundType[] pickupSound = { AudioManager.SoundType.CoinSmall, AudioManager.SoundType.CoinLarge, AudioManager.SoundType.SpeedBoostPickup, AudioManager.SoundType.Gem, AudioManager.SoundType.CoinLarge };
    static private FXManager.FXType[] pickupFX = { FXManager.FXType.SmallCoin, FXManager.FXType.PickupPlus, FXManager.FXType.BoostPickup, FXManager.FXType.Gem, FXManager.FXType.BlueCoin };

    /// <summary>
    /// True spawns the effect with identity rotation; false uses the pickup's own rotation.
    /// </summary>
    static private bool[] pickupFXWorldRot = { true, true, false, false, true };

    /// <summary>
    /// Holds only CoinSmall and CoinLarge pickups, and only while they are enabled.
    /// </summary>
    static public SortedComponentList<Pickup> coins = new SortedComponentList<Pickup>(0);
    static public List<Pickup> visibleCoins = new List<Pickup>(64);

    private bool isTrackedCoin = false;
    private bool isVisibleCoin = false;

    public PickupType pickupType;
    public int pickupId;

    public ParticleSystem externalEffect;

    private void OnDestroy()
    {
        if (isTrackedCoin)
            Pickup.coins.Remove(this);
        isTrackedCoin = false;

        if (isVisibleCoin)
            Pickup.visibleCoins.Remove(this);
        isVisibleCoin = false;
    }

    private void OnEnable()
    {
        // CoinBlue is not registered, so MagnetizeTo never moves blue coins.
        if (pickupType == PickupType.CoinSmall || pickupType == PickupType.CoinLarge) {
            if (!isTrackedCoin)
                Pickup.coins.Add(this);
            isTrackedCoin = true;
        }
    }

    private void OnDisable()
    {
        if (isTrackedCoin)
            Pickup.coins.Remove(this);
        isTrackedCoin = false;

        if (isVisibleCoin)
            Pickup.visibleCoins.Remove(this);
        isVisibleCoin = false;
    }
    private void Awake()
    {
        if (pickupType == PickupType.CoinSmall || pickupType == PickupType.CoinLarge) {
            if (transform.childCount < 1) {
                Debug.LogError("bad coin!");
                return;
            }

            // Visibility events come from the coin's first child, so a coin without children is
            // logged and never joins visibleCoins.
            VisibilityEvent event_ = transform.GetChild(0).gameObject.AddComponent<VisibilityEvent>();
            event_.onVisibilityChanged += delegate(bool visible) {
                if (visible) {
                    if (!isVisibleCoin)
                        Pickup.visibleCoins.Add(this);
                    isVisibleCoin = true;
                } else {
                    if (isVisibleCoin)
                        Pickup.visibleCoins.Remove(this);
                    isVisibleCoin = false;
                }
            };
        }
    }

    private static float MAGNETISM_SPEED = 40.0f;
    public static void MagnetizeTo(Vector3 position, float range)
    {
        // A coarse query over the x interval comes first; the exact distance check below then
        // trims the result to a sphere of radius range.
        var coins = Pickup.coins.RangeQuery(position.x - range, position.x + range);

        foreach (var coin in coins) {
            var c = coin.transform.position;

            var d = position - c;
            if (d.sqrMagnitude > range * range) {
                continue;
            }

            // Moves the coin toward position at 40 units per second, which is about 0.67 units per
            // frame at 60 fps.
            c += d.normalized * Time.deltaTime * MAGNETISM_SPEED;

            coin.transform.position = c;
        }
    }

    private IEnumerator DoSpawn(Vector3 fromPos, Vector3 toPos)
    {
        var thisTransform = transform;

        // The trigger stays off during the flight so the pickup cannot be collected mid-arc.
        var trigger = GetComponent<Collider>();
        if (!trigger || !trigger.isTrigger) {
            throw new UnityException("trigger not found on spawning pickup");
        }

        trigger.enabled = false;

        // A random delay of 0 to 0.2 seconds staggers pickups that are spawned together.
        var startTime = Time.time + UnityEngine.Random.Range(0, 0.2f);

        while (Time.time < startTime + SPAWN_TIME) {
            // The pickup waits at fromPos until its delay is over.
            var t = Mathf.Max(0f, (Time.time - startTime) / SPAWN_TIME);
            var inv_t = 1 - t;

            // arcVal runs from -1 to 1, so the lift (1 - arcVal²)·7 is 0 at both ends; at t = 0.5,
            // arcVal is 0 and the height peaks at 7.
            float arcVal = t * 2 - 1;
            float arcHeight = 7.0f;
            var arc = Vector3.zero;
            arc.y = (1 - arcVal * arcVal) * arcHeight;

            // Lerp with inv_t puts the pickup at fromPos when t is 0 and moves it to toPos as t
            // approaches 1.
            thisTransform.position = Vector3.Lerp(toPos, fromPos, inv_t) + arc;

            yield return new WaitForEndOfFrame();
        }

        trigger.enabled = true;

        yield return null;
    }

    public void Spawn(Vector3 fromPos, Vector3 toPos)
    {
        StartCoroutine(DoSpawn(fromPos, toPos));
    }

    public void Collect()
    {
        // Also covers None (0), which has no table entry.
        if ((byte)pickupType < 64)
            return;

        var type = (byte)(pickupType - 64);

        if (AudioManager.instance && type < pickupSound.Length) {
            AudioManager.instance.PlaySoundEffect(pickupSound[type]);
        }

        if (FXManager.instance && type < pickupFX.Length) {
            // Each table is bounds-checked on its own, so a type missing from one table still gets
            // the entries it has in the others.
            var fxWorldRot = (type < pickupFXWorldRot.Length && pickupFXWorldRot[type]);
            Quaternion rot = fxWorldRot ? Quaternion.identity : transform.rotation;
            FXManager.instance.CreateFX(pickupFX[type], transform.position, rot);
        }

        switch (pickupType) {
            case PickupType.CoinSmall:
                // A coin doubler doubles every coin reward: 1 becomes 2, 50 becomes 100, 100
                // becomes 200.
                GameData.AddCoins(GameData.HasCoinDoubler() ? 2 : 1);
                break;

            case PickupType.CoinLarge:
                GameData.AddCoins(GameData.HasCoinDoubler() ? 100 : 50);
                break;

            case PickupType.CoinBlue:
                GameData.AddCoins(GameData.HasCoinDoubler() ? 200 : 100);
                break;

            case PickupType.SpeedBoost:
                BoostController.instance.AddBoostPoint();
                break;

            case PickupType.Gem:
                // pickupId is 1-based; a value of 0 or less records no gem.
                if (pickupId > 0)
                GameData.SetGemCollected((pickupId - 1));
                break;
        }

        if (externalEffect)
            externalEffect.Stop();

        // Deactivating runs OnDisable, which takes a coin out of both static lists.
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
            Collect();
    }
}
