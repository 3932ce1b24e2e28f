/*
 * Drives the player's speed-boost button. Boost points are spent to call
 * FlatPlayerController.Boost, each boost lasts a set time, and notch graphics show how many points
 * remain. Update shows or hides the button, border and notches based on allowBoost, input state
 * and level state, ends a boost when its time is up or the player is stunned, and accepts the
 * Shift keys as well as the button. boostPoints is static, so every instance shares it; Start
 * resets it for each level.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostController : MonoBehaviour 
{
    public static BoostController instance;

    public bool allowBoost = true;

    public bool boostActive = false;

    public static int boostPoints = 0;

    public int initBoostPoints = 3;

    
    public Button button;

    public GameObject buttonBorder;

    public Transform boostNotchParent;

    public Color notchOn;

    public Color notchOff;

    Graphic[] boostPointsNotches;

    /// <summary>
    /// Time at which the current boost ends; it is only checked while boostActive is set.
    /// </summary>
    float endTime;

    float boostCoolDownTime = 5.0f;

    bool unlimitedBoost = false;

    void Awake()
    {
        instance = this;

        // The number of child Graphics is also the cap on boost points used by AddBoostPoint.
        boostPointsNotches = boostNotchParent.GetComponentsInChildren<Graphic>();
    }

    void Start()
    {
        // Boost length comes from the player controller; ActivateBoost adds the track bonus when
        // every gem was collected.
        boostCoolDownTime = FlatPlayerController.instance.SPEED_BOOST_TIME;

        this.endTime = Time.time + boostCoolDownTime;

        boostActive = false;
           
        boostPoints = initBoostPoints;

        // The Booster helmet starts with six points instead of initBoostPoints.
        if (GameData.GetCurrentHelmet() == (int)LevelData.Helmet.Booster)
          boostPoints = 6;

        // With fewer than six notches, every notch lights, and AddBoostPoint adds nothing until
        // the points drop below the notch count.
        UpdateNotches();

        button.gameObject.SetActive(false);

        boostNotchParent.gameObject.SetActive(false);

        buttonBorder.SetActive(false);
    }

    public void EnableBoost()
    {
        allowBoost = true;
    }


    public void DisableBoost()
    {
        allowBoost = false;
    }


    public void AddBoostPoint()
    {
        // Points beyond the notch count are discarded, but the border still flashes.
        if (boostPoints < boostPointsNotches.Length )
        {
            boostPoints++;
        }

        buttonBorder.GetComponent<Animator>().SetTrigger("Flash");

        UpdateNotches();
    }

    public void UpdateNotches()
    {
        for (int i = 0; i < boostPointsNotches.Length; i++)
        {
            // The first boostPoints notches are lit. For example, 2 points with 4 notches lights
            // notches 0 and 1.
            if ( i < boostPoints)
            {
                boostPointsNotches[i].color = notchOn;
            }
            else
            {
                boostPointsNotches[i].color = notchOff;
            }
        }

        if (boostPoints == 0)
        {
            button.gameObject.SetActive(false);
        }
    }

    public void ActivateBoost()
    {
        // A stunned player cannot boost, and nothing changes, including the button.
        if (FlatPlayerController.instance.stunned > 0)
            return;

        // The button hides at once, and Update shows it again once the boost ends.
        button.gameObject.SetActive(false);

        if (boostPoints > 0)
        {
            FlatPlayerController.instance.Boost();

            endTime = Time.time + boostCoolDownTime;

            // Track bonus
            if (GameManager.instance.T2_GemAllCollected_BST)
            {
                endTime += GameManager.instance.T2_Collectable_Bonus;
            }

            boostActive = true;

            if (!unlimitedBoost)
            {
                boostPoints--;
            }

            if (boostPoints < 0)
            {
                boostPoints = 0;
            }

            UpdateNotches();
        }
    }

    void Update()
    {
        if (!allowBoost || PlayerInput.inputDisabled || GameManager.instance.finishedLevel)
        {
            button.gameObject.SetActive(false);
            boostNotchParent.gameObject.SetActive(false);
            buttonBorder.SetActive(false);

            if (!allowBoost)
                return;
        }
        else if ((boostActive && Time.time >= endTime) || FlatPlayerController.instance.stunned > 0 )
        {
            // A stun ends an active boost early. In both cases the boost UI is shown again.
            boostActive = false;

            if (allowBoost)
            {
                boostNotchParent.gameObject.SetActive(true);
                buttonBorder.SetActive(true);

                if (boostPoints > 0)
                {
                    button.gameObject.SetActive(true);
                }
            }
        }

        // Also covers the idle case, so the UI comes back after it was hidden while input was
        // disabled.
        if (!boostActive && !PlayerInput.inputDisabled)
        {
            if (allowBoost)
            {
                if (!buttonBorder.activeInHierarchy)
                {
                    boostNotchParent.gameObject.SetActive(true);
                    buttonBorder.SetActive(true);
                }

                if (boostPoints > 0)
                {
                    button.gameObject.SetActive(true);
                }
            }


            // Keyboard shortcut that does the same as pressing the button.
            if(Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
            {
                ActivateBoost();
            }
        }
    }

}
