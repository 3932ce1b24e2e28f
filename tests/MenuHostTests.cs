using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The front end's coin store, present, free trial, Play Games widget and debug displays, driven by the
// host's typed commands on the host's front-end scene.
public class MenuHostTests
{
    const string UI = "FrontEnd_System/";

    static Transform Find(string path)
    {
        return GameObject.Find("FrontEnd_System").transform.Find(path);
    }

    static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    static bool Active(string path)
    {
        return Find(path).gameObject.activeInHierarchy;
    }

    // Frames until the billing or sign-in reply from another thread has come in.
    static void Until(Func<bool> done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(20);
        while (!done()) {
            Assert.True(DateTime.UtcNow < end, "timed out");
            EngineHost.Step();
            Thread.Sleep(5);
        }
    }

    // Saved progress that only time or finished runs change.
    static void SetSaved(string field, object value)
    {
        object current = typeof(GameData).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        current.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(current, value);
    }

    // From the home screen to the season carousel, closing the new-controls popup.
    static void OpenCarousel()
    {
        TestGame.Cmd("wait 0.5", "click " + UI + "HomeScreen/Button_Play", "wait 0.5", "click " + UI + "ControlsPopup/Button_OK", "wait 0.5");
    }

    [Fact]
    public void CoinStoreShowsStorePricesBuysUnpaidGivesAdCoinsAndCloses()
    {
        TestGame.Start();
        OpenCarousel();
        TestGame.Cmd("click " + UI + "ThemeUI/TopBar/Button_Coins");
        string pack = "CoinStore/WindowRoot/Buttons/Button_CoinPackA";
        Until(() => Text(pack + "/Price") != "");
        Assert.Equal("$0.99", Text(pack + "/Price"));
        Assert.Equal("50,000", Text(pack + "/Amount"));

        TestGame.Cmd("click " + UI + pack);
        Until(() => Find(pack).GetComponent<Button>().interactable);
        Assert.Equal(0, GameData.GetTotalCoinCount());

        TestGame.Cmd("click " + UI + "CoinStore/WindowRoot/Buttons/Button_FreeCoins", "wait 2");
        Assert.Equal(250, GameData.GetTotalCoinCount());
        Assert.Equal("250", Text("ThemeUI/TopBar/CoinTotal"));

        TestGame.Cmd("click " + UI + "CoinStore/WindowRoot/CloseTab/Button", "wait 1.2");
        Assert.False(Active("CoinStore"));
    }

    [Fact]
    public void PresentGivesCoinsEverySixHoursAndMoreForAnAd()
    {
        TestGame.Start();
        OpenCarousel();
        Assert.False(Active("ThemeUI/PresentRoot"));

        SetSaved("presentLastAwardedTime", DateTime.UtcNow.AddHours(-6.1));
        TestGame.Cmd("wait 0.5");
        Assert.True(Active("ThemeUI/PresentRoot"));

        TestGame.Cmd("click " + UI + "ThemeUI/PresentRoot/Button", "wait 0.5");
        Assert.True(Active("PresentDialog"));
        Assert.Equal(1000, GameData.GetTotalCoinCount());

        TestGame.Cmd("click " + UI + "PresentDialog/Body/Button_Ad", "wait 1");
        Assert.Equal(2000, GameData.GetTotalCoinCount());
        Assert.False(Active("PresentDialog"));
        Assert.False(Active("ThemeUI/PresentRoot"));
        Assert.False(GameData.IsPresentAvailable());
    }

    [Fact]
    public void FreeTrialPlaysAnUnownedSeasonsEpisodeWithARandomSkinAndHelmet()
    {
        TestGame.Reset();
        SetSaved("trialsRunsSinceLast", 5);
        SetSaved("presentsAwarded", 1);
        Host.Boot.Start();
        OpenCarousel();
        Assert.True(Find("ThemeUI/PresentRoot").GetComponent<PresentButton>().trialMode);

        TestGame.Cmd("click " + UI + "ThemeUI/PresentRoot/Button", "wait 0.5");
        int theme = TrialDialog.GetTrialTheme();
        Assert.False(GameData.GetThemeAvailable(theme));
        Assert.Equal("Try an episode from\nSeason " + (theme + 1) + ": " + LevelData.GetThemeDisplayName(theme) + "?", Text("TrialDialog/Body/Text"));

        TestGame.Cmd("click " + UI + "TrialDialog/Body/Button_Yes", "wait 2");
        int level = LevelData.GetLoadedLevelIndex();
        Assert.Equal(theme, (int)LevelData.GetLevelTheme(level));
        Assert.True(GameData.IsTrialRun());
        Assert.False(GameData.IsTrialAvailable());
        Assert.InRange(GameData.GetCurrentSkin(), 1, 41);
        Assert.InRange(GameData.GetCurrentHelmet(), 1, 6);
        Assert.Equal(GameData.trialSkin, GameData.GetCurrentSkin());
    }

    [Fact]
    public void PlayGamesWidgetSignsInShowsThePlayerAndSignsOut()
    {
        Environment.SetEnvironmentVariable("GAME_PLAYER_NAME", "Ada");
        try {
            TestGame.Start();
            string widget = UI + "HomeScreen/PlayGamesWidget/";
            TestGame.Cmd("wait 0.5", "click " + widget + "SignInButton");
            Until(() => Global.UserSignedIn);
            TestGame.Cmd("wait 0.1");
            Assert.Equal("Ada", Text("HomeScreen/PlayGamesWidget/UserButton/Label"));
            Assert.False(Active("HomeScreen/PlayGamesWidget/SignInButton"));

            TestGame.Cmd("click " + widget + "UserButton", "wait 0.5", "click " + UI + "PlayGamesDialog/Body/SignOut", "wait 0.5");
            Assert.False(Global.UserSignedIn);
            Assert.False(Active("PlayGamesDialog"));
            Assert.True(Active("HomeScreen/PlayGamesWidget/SignInButton"));
            Assert.False(Active("HomeScreen/PlayGamesWidget/UserButton"));
        }
        finally {
            Environment.SetEnvironmentVariable("GAME_PLAYER_NAME", null);
        }
    }

    [Fact]
    public void DebugDisplaysShowTheDeviceFramesAndVelocity()
    {
        TestGame.Start();
        string shown = TestGame.Cmd("wait 1", "show DeviceManager/Text");
        Assert.Contains("SystemInfo.deviceModel: " + SystemInfo.deviceModel, shown);
        Assert.Contains("Quality: " + QualitySettings.names[QualitySettings.GetQualityLevel()], shown);
        Assert.Equal("FPS 60.00", GameObject.Find("FPS").GetComponent<TextMesh>().text);

        TestGame.Cmd("load Jurassic_01", "wait 5");
        Rigidbody player = GameObject.Find("Player").GetComponent<Rigidbody>();
        TestGame.Cmd("wait 0.1");
        Assert.Equal("VEL " + player.velocity.x.ToString("F2"), GameObject.Find("Camera/VEL").GetComponent<TextMesh>().text);
        Assert.StartsWith("FPS ", GameObject.Find("Camera/FPS").GetComponent<TextMesh>().text);
    }
}
