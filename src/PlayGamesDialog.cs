/*
 * Popup that offers Google Play Games actions. Each button dismisses the dialog with its own
 * result code, and a NotAuthorized status from a Play Games screen signs the user out before
 * dismissing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayGamesDialog : PopupDialog
{
    /// <summary>
    /// Hides the base Awake and calls it first, then binds the four body buttons by child name.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();

        Transform bodyTransform = transform.FindChild("Body");

        bodyTransform.FindChild("Achievements").GetComponent<Button>().onClick.AddListener(OnAchievementsClicked);
        bodyTransform.FindChild("Leaderboards").GetComponent<Button>().onClick.AddListener(OnLeaderboardsClicked);
        bodyTransform.FindChild("SavedGames").GetComponent<Button>().onClick.AddListener(OnSavedGamesClicked);
        bodyTransform.FindChild("SignOut").GetComponent<Button>().onClick.AddListener(OnSignOutClicked);
    }

    private void OnAchievementsClicked()
    {
        // Dismisses with 0 once the achievements screen reports back, whatever its status.
        GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI((GooglePlayGames.BasicApi.UIStatus status) =>
        {
            if(status == GooglePlayGames.BasicApi.UIStatus.NotAuthorized)
            {
                Global.SignOut();
            }
            DismissWithResult(0);
        });
    }
    private void OnLeaderboardsClicked()
    {
        // Passing null shows the general leaderboard screen; the dialog dismisses with 1
        // afterwards.
        GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(null, (GooglePlayGames.BasicApi.UIStatus status) =>
        {
            if(status == GooglePlayGames.BasicApi.UIStatus.NotAuthorized)
            {
                Global.SignOut();
            }
            DismissWithResult(1);
        });
    }
    private void OnSavedGamesClicked()
    {
    }
    private void OnSignOutClicked()
    {
        // Signs out immediately and dismisses with 3.
        Global.SignOut();
        DismissWithResult(3);
    }
}
