using UnityEngine;

/// <summary>
/// The on-screen left and right steering buttons (its children). PlayerInput splits touches into
/// left and right by a line through this object's screen position.
/// </summary>
public class SteeringButtons : MonoBehaviour
{
    public static SteeringButtons instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    // Shown only when the steering setting is Buttons.
    public void ShowButtons()
    {
        SetButtonsActive(GameSettings.GetSteeringControl() == GameSettings.SteeringControl.Buttons);
    }

    public void HideButtons()
    {
        SetButtonsActive(false);
    }

    void SetButtonsActive(bool active)
    {
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(active);
        }
    }
}
