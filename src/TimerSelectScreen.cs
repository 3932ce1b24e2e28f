using UnityEngine;

/// <summary>
/// The wick screen: its buttons choose the timer for the selected episode and start it, or go back
/// to goBackScreen.
/// </summary>
public class TimerSelectScreen : MonoBehaviour
{
    /// <summary>
    /// -1 for no timer, else the star target 0 to 2 whose time from LevelData.GetStarTimes the run
    /// must beat.
    /// </summary>
    public static int levelTimer = -1;

    public GameObject goBackScreen;

    // Button: starts LevelSelectCameraController.GetSelectedLevel() with this timer. Its
    // LoadingScreen child fades the overlay in and loads the episode through the Bridge scene.
    public void SelectTimer(int timer)
    {
        levelTimer = timer;
        transform.Find("LoadingScreen").gameObject.SetActive(true);
    }

    // Button.
    public void GoBack()
    {
        gameObject.SetActive(false);
        goBackScreen.SetActive(true);
    }
}
