using UnityEngine;

/// <summary>
/// On the front end's FrontEnd_System: ends a free trial, on arriving from an episode opens
/// targetLocation, and after a season's last episode was first finished shows the next season's notice.
/// </summary>
public class Frontend : MonoBehaviour
{
    public enum Location { MainMenu, Shop, LevelSelect }

    public static Location targetLocation;
    public static bool starRewardComplete;
    public static bool notifyThemeUnlock;
    public static int notifyLevelUnlocked = -1;

    void Start()
    {
        RotateThemesController themes = RotateThemesController.instance;
        GameData.SetTrialRunMode(false);

        if (notifyThemeUnlock) {
            // The unlocked episode is the first of the next season; the carousel lands on it.
            notifyThemeUnlock = false;
            themes.selectedThemeIndex = (int)LevelData.GetLevelTheme(notifyLevelUnlocked);
            themes.SetDLCNotificationText(themes.selectedThemeIndex);
        }

        if (targetLocation == Location.LevelSelect) {
            // The selected episode's map; it lifts the overlay once it is ready.
            themes.selectedThemeIndex = (int)LevelData.GetLevelTheme(LevelData.GetLevelIndex(LevelSelectCameraController.GetSelectedLevel()));
            themes.Select();
        }
        else {
            themes.GoToScreen(targetLocation == Location.Shop ? themes.storeScene : transform.Find("HomeScreen").gameObject);
            FadeOverlay.instance.FadeOut(0.2f, null);
        }
    }
}
