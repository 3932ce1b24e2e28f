/*
 * ActivateTrails turns the player's trail objects on, and Update turns them off once the boost
 * time has passed; that time is lengthened by the collectable bonus when all gems are collected.
 */
using UnityEngine;

/// <summary>
/// On the player: shows the speed trails for the boost's time.
/// </summary>
public class ActivateSpeedTrails : MonoBehaviour
{
    public GameObject[] trails;

    private float showUntil;

    public void ActivateTrails()
    {
        FlatPlayerController player = GetComponent<FlatPlayerController>();
        showUntil = Time.time + player.SPEED_BOOST_TIME;
        if (GameManager.instance.T2_GemAllCollected_BST) {
            showUntil += GameManager.instance.T2_Collectable_Bonus;
        }
        SetTrailsActive(true);
    }

    void Update()
    {
        // Zero means no trails are showing, so Update does nothing until the next activation. For
        // example, a call at 10 s with a 3 s boost hides the trails on the first frame after 13 s.
        if (showUntil > 0.0f && Time.time > showUntil) {
            showUntil = 0.0f;
            SetTrailsActive(false);
        }
    }

    void SetTrailsActive(bool active)
    {
        foreach (GameObject trail in trails) {
            trail.SetActive(active);
        }
    }
}
