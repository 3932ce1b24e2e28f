/*
 * Drives the front-end scene through the host's text commands (click, drag, key, wait, send) and
 * checks UI text, visibility and GameData totals. Find, Text and Active resolve paths under the
 * front-end root, and SetSaved writes saved-progress fields by reflection before or during a run.
 * Each test begins from TestGame.Start, or from Reset plus Host.Boot.Start when saved fields must
 * be set before boot. OpenCarousel must run before any ThemeUI path is used. Later assertions
 * build on earlier steps in the same test, such as coin totals that add up.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The front end's coin store, present (with and without an ad ready) and free trial, driven by the
// host's typed commands on the host's front-end scene.
public class MenuHostTests
{
    /// <summary>
    /// Find adds this prefix itself, but command strings passed to Cmd must add it by hand.
    /// </summary>
    const string UI = "FrontEnd_System/";

    static Transform Find(string path)
    {
        return Host.Commands.Find(UI + path).transform;
    }

    static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    static bool Active(string path)
    {
        // activeInHierarchy is used so that an object under a hidden parent also counts as hidden.
        return Find(path).gameObject.activeInHierarchy;
    }

    // Saved progress that only time or finished runs change.
    static void SetSaved(string field, object value)
    {
        // The field is static, so GetValue takes null and returns the shared saved-progress
        // object.
        object current = typeof(GameData).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // A misspelt field name makes GetField return null, and the SetValue call then throws
        // NullReferenceException.
        current.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(current, value);
    }

    // From the home screen to the season carousel, closing the new-controls popup.
    static void OpenCarousel()
    {
        // The waits let each screen finish its transition before the next click reaches it.
        TestGame.Cmd("wait 0.5", "click " + UI + "HomeScreen/Button_Play", "wait 0.5", "click " + UI + "ControlsPopup/Button_OK", "wait 0.5");
    }

    [Fact]
    public void CoinStoreShowsStorePricesBuysUnpaidGivesAdCoinsAndCloses()
    {
        TestGame.Start();
        OpenCarousel();
        // The store holds the carousel behind it until it closes.
        TestGame.Cmd("click " + UI + "ThemeUI/TopBar/Button_Coins", "drag 900 400 300 400 0.3");
        // The drag did not rotate the carousel while the store was open, so the selection is still
        // index 0.
        Assert.Equal(0, RotateThemesController.instance.selectedThemeIndex);
        string pack = "CoinStore/WindowRoot/Buttons/Button_CoinPackA";
        // Prices arrive asynchronously, so the label stays empty until the billing reply lands;
        // WaitFor steps frames until then.
        TestGame.WaitFor(() => Text(pack + "/Price") != "");
        Assert.Equal("$0.99", Text(pack + "/Price"));
        Assert.Equal("50,000", Text(pack + "/Amount"));

        TestGame.Cmd("click " + UI + pack);
        // The button becomes interactable again once the unpaid purchase ends, and no coins are
        // added.
        TestGame.WaitFor(() => Find(pack).GetComponent<Button>().interactable);
        Assert.Equal(0, GameData.GetTotalCoinCount());

        TestGame.Cmd("click " + UI + "CoinStore/WindowRoot/Buttons/Button_FreeCoins", "wait 2");
        // The free-coins ad pays 250, and the top bar shows that total.
        Assert.Equal(250, GameData.GetTotalCoinCount());
        Assert.Equal("250", Text("ThemeUI/TopBar/CoinTotal"));

        TestGame.Cmd("key Escape", "wait 1.2");
        Assert.False(Active("CoinStore"));
        Assert.True(Active("ThemeUI"));
        // The drag that was blocked before now moves the selection from 0 to 1.
        TestGame.Cmd("drag 900 400 300 400 0.3", "wait 1");
        Assert.Equal(1, RotateThemesController.instance.selectedThemeIndex);
    }

    [Fact]
    public void PresentGivesCoinsEverySixHoursAndMoreForAnAd()
    {
        TestGame.Start();
        OpenCarousel();
        Assert.False(Active("ThemeUI/PresentRoot"));

        // A last award 6.1 hours ago is just past the six hours in the test name, so the present
        // button should appear.
        SetSaved("presentLastAwardedTime", DateTime.UtcNow.AddHours(-6.1));
        TestGame.Cmd("wait 0.5");
        Assert.True(Active("ThemeUI/PresentRoot"));

        TestGame.Cmd("click " + UI + "ThemeUI/PresentRoot/Button", "wait 0.5");
        Assert.True(Active("PresentDialog"));
        // Opening the present pays 1000 coins before any ad.
        Assert.Equal(1000, GameData.GetTotalCoinCount());

        // No ad ready: a popup says so and nothing more is paid.
        Advertisement.SetReady(false);
        TestGame.Cmd("click " + UI + "PresentDialog/Body/Button_Ad", "wait 0.5");
        Assert.True(Active("PresentDialog/NoAdAvaialblePopup"));
        Assert.Equal(1000, GameData.GetTotalCoinCount());
        Advertisement.SetReady(true);
        TestGame.Cmd("click " + UI + "PresentDialog/NoAdAvaialblePopup/Button_OK", "wait 0.5");

        TestGame.Cmd("click " + UI + "PresentDialog/Body/Button_Ad", "wait 1");
        // The ad pays a further 1000, for 2000 in all, and the present is then used up.
        Assert.Equal(2000, GameData.GetTotalCoinCount());
        Assert.False(Active("PresentDialog"));
        Assert.False(Active("ThemeUI/PresentRoot"));
        Assert.False(GameData.IsPresentAvailable());
    }

    [Fact]
    public void FreeTrialPlaysAnUnownedSeasonsEpisodeWithARandomSkinAndHelmet()
    {
        // Reset is used without booting so that the saved fields are in place when the front end
        // loads.
        TestGame.Reset();
        SetSaved("trialsRunsSinceLast", 5);
        SetSaved("presentsAwarded", 1);
        Host.Boot.Start();
        OpenCarousel();
        Assert.True(Find("ThemeUI/PresentRoot").GetComponent<PresentButton>().trialMode);

        TestGame.Cmd("click " + UI + "ThemeUI/PresentRoot/Button", "wait 0.5");
        int theme = TrialDialog.GetTrialTheme();
        Assert.False(GameData.GetThemeAvailable(theme));
        // The season number is the theme index plus one, so theme 2 reads "Season 3".
        Assert.Equal("Try an episode from\nSeason " + (theme + 1) + ": " + LevelData.GetThemeDisplayName(theme) + "?", Text("TrialDialog/Body/Text"));

        TestGame.Cmd("click " + UI + "TrialDialog/Body/Button_Yes", "wait 2");
        int level = LevelData.GetLoadedLevelIndex();
        Assert.Equal(theme, (int)LevelData.GetLevelTheme(level));
        Assert.True(GameData.IsTrialRun());
        Assert.False(GameData.IsTrialAvailable());
        Assert.InRange(GameData.GetCurrentSkin(), 1, 41);
        Assert.InRange(GameData.GetCurrentHelmet(), 1, 6);
        Assert.Equal(GameData.trialSkin, GameData.GetCurrentSkin());

        // Failed and restarted from the end screen's wick screen, the run is still the trial: its
        // finish saves no best time, and the front end it goes back to ends the trial.
        TestGame.Cmd("send Player Die", "wait 3", "click Game/Canvas/Hud/EndScreen/Button_Restart",
                     "click Game/Canvas/WickScreen/Button_Star1", "wait 6", "send Game/GameManager LevelEnd", "wait 4");
        Assert.Equal("Frontend", Application.loadedLevelName);
        // A best time of 0 shows that the trial's finish recorded nothing for that level.
        Assert.Equal(0f, GameData.GetBestTime(level));
        Assert.False(GameData.IsTrialRun());
        // Returning to the front end ends the trial and puts the skin back to 0.
        Assert.Equal(0, GameData.GetCurrentSkin());
    }
}
