using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The front end on the host's front-end scene: the season carousel, the episode map, buying a season,
// the rewards screen and the settings; then DragController's rules, the "coming soon" map's title and
// which seasons count as bought.
public class FrontEndTests
{
    const string UI = "FrontEnd_System/ThemeUI/";
    const string LEVEL = "FrontEnd_System/LevelScreen/";
    const string STORE = "FrontEnd_System/ThemeStore/WindowRoot/";

    // A fresh game on the season carousel, the new-controls popup answered with its result.
    static void ToCarousel(string popupButton = "Button_OK")
    {
        TestGame.Start();
        TestGame.Cmd("wait 1", "click FrontEnd_System/HomeScreen/Button_Play", "wait 1");
        Click("FrontEnd_System/ControlsPopup/" + popupButton);
    }

    static string Show(string path)
    {
        return TestGame.Cmd("show " + path).Trim();
    }

    static void Click(string path)
    {
        Assert.Equal("", TestGame.Cmd("click " + path, "wait 1"));
    }

    [Fact]
    public void DraggingTheCarouselToASeasonAndTappingItOpensItsMap()
    {
        ToCarousel();
        Assert.Equal(UI + "TopBar/Title: active \"Season 1: Jurassic\"", Show(UI + "TopBar/Title"));
        Assert.Equal(UI + "DLCParent: inactive", Show(UI + "DLCParent"));
        Assert.Equal(UI + "TopBar/Scores/Text_Stars: active \"0/15\"", Show(UI + "TopBar/Scores/Text_Stars"));

        // Half a screen to the left moves on one season; its lock and buy button show.
        TestGame.Cmd("drag 900 400 300 400 0.3", "wait 1");
        Assert.Equal(1, RotateThemesController.instance.selectedThemeIndex);
        Assert.Equal(UI + "TopBar/Title: active \"Season 2: Cretaceous\"", Show(UI + "TopBar/Title"));
        Assert.Equal(UI + "DLCParent/DLCButton: active", Show(UI + "DLCParent/DLCButton"));

        // A tap beside the centred season selects nothing; one on it opens its episode map.
        TestGame.Cmd("tap 1100 400", "wait 1");
        Assert.Equal("Prehisteria_LevelMap: not found", Show("Prehisteria_LevelMap"));
        TestGame.Cmd("tap 640 400", "wait 1");
        Assert.Equal("Prehisteria_LevelMap: active", Show("Prehisteria_LevelMap"));
        Assert.Equal(LEVEL + "LevelTopBar/ThemeNameText: active \"Season 2: Cretaceous\"", Show(LEVEL + "LevelTopBar/ThemeNameText"));

        // Back on the carousel, a drag the other way returns to the first season.
        Click(LEVEL + "LevelBottomBar/Button_Back");
        TestGame.Cmd("drag 300 400 900 400 0.3", "wait 1");
        Assert.Equal(UI + "TopBar/Title: active \"Season 1: Jurassic\"", Show(UI + "TopBar/Title"));
    }

    [Fact]
    public void TheNextEpisodeIsLockedUntilTheFirstIsFinished()
    {
        ToCarousel();
        TestGame.Cmd("tap 640 400", "wait 1");
        Assert.Equal(LEVEL + "LevelTopBar/LevelNameText: active \"Episode 1: Dino Dawn\"", Show(LEVEL + "LevelTopBar/LevelNameText"));

        // The next episode is locked until the first is finished.
        TestGame.Cmd("drag 900 400 500 400 0.3", "wait 1");
        Assert.Equal(LEVEL + "LevelTopBar/LevelNameText: active \"Episode 2: Volcanic Wrecks\"", Show(LEVEL + "LevelTopBar/LevelNameText"));
        Assert.Equal(LEVEL + "LevelBottomBar/Text_Stars: active \"Complete the Previous Episode To Play!\"", Show(LEVEL + "LevelBottomBar/Text_Stars"));
        Assert.Equal(LEVEL + "LevelBottomBar/Button_Start: inactive", Show(LEVEL + "LevelBottomBar/Button_Start"));
    }

    [Fact]
    public void ALockedSeasonSaysWhyAndBuyingItWithCoinsUnlocksIt()
    {
        ToCarousel();
        TestGame.Cmd("drag 900 400 300 400 0.3", "wait 1", "tap 640 400", "wait 1");
        Assert.Equal(LEVEL + "LevelBottomBar/Text_Stars: active \"Unlock this Season to Continue!\"", Show(LEVEL + "LevelBottomBar/Text_Stars"));

        // Tapping the locked episode opens the season store; with no coins that way is shut.
        TestGame.Cmd("tap 640 300", "wait 1");
        Assert.Equal(STORE + "Title: active \"Season 2: Cretaceous\"", Show(STORE + "Title"));
        Assert.Equal(STORE + "Buttons/Button_Coins/Price: active \"15,000\"", Show(STORE + "Buttons/Button_Coins/Price"));
        Assert.Equal(STORE + "Buttons/Button_Coins: not clickable", TestGame.Cmd("click " + STORE + "Buttons/Button_Coins").Trim());
        Click(STORE + "CloseTab/Button");
        Assert.Equal("FrontEnd_System/ThemeStore: inactive", Show("FrontEnd_System/ThemeStore"));

        // With coins, bought from the carousel: its coin total shows the spend at once.
        GameData.AddCheatCoins();
        int coins = GameData.GetTotalCoinCount();
        Click(LEVEL + "LevelBottomBar/Button_Back");
        Click(UI + "DLCParent/DLCButton");
        Click(STORE + "Buttons/Button_Coins");
        Assert.True(GameData.GetThemeUnlocked(1));
        Assert.Equal(coins - 15000, GameData.GetTotalCoinCount());
        Assert.Equal(UI + "TopBar/CoinTotal: active \"" + (coins - 15000).ToString("N0") + "\"", Show(UI + "TopBar/CoinTotal"));
        Assert.Equal(STORE + "TransactionStatus: active \"Season Unlocked!\"", Show(STORE + "TransactionStatus"));
        Click(STORE + "CloseTab/Button");

        // The map's episode is now playable, and the purchase is in the save.
        Click(UI + "BottomBar/Button_Start");
        Assert.Equal(LEVEL + "LevelBottomBar/Button_Start: active", Show(LEVEL + "LevelBottomBar/Button_Start"));
        Assert.True(Persist.LoadGame());
        Assert.True(GameData.GetThemeUnlocked(1));
    }

    [Fact]
    public void BuyingASeasonThroughTheStoreComesBackUnpaid()
    {
        ToCarousel();
        TestGame.Cmd("drag 900 400 300 400 0.3", "wait 1");
        Click(UI + "DLCParent/DLCButton");
        TestGame.WaitFor(() => Show(STORE + "Buttons/Button_Store/Price") != STORE + "Buttons/Button_Store/Price: active \"\"");

        Click(STORE + "Buttons/Button_Store");
        TestGame.WaitFor(() => TestGame.Cmd("click " + STORE + "CloseTab/Button") == "");
        TestGame.Cmd("wait 1");
        Assert.False(GameData.GetThemeAvailable(1));
        Assert.Equal("FrontEnd_System/ThemeStore: inactive", Show("FrontEnd_System/ThemeStore"));
        Assert.Equal(UI + "DLCParent: active", Show(UI + "DLCParent"));
    }

    [Fact]
    public void TheRewardsScreenShowsEachSeasonsScores()
    {
        ToCarousel();
        Click(UI + "ButtonSlider/Button_Gems");
        Assert.Equal("FrontEnd_System/RewardsScreen: active", Show("FrontEnd_System/RewardsScreen"));
        Assert.Equal("GemsScene/Canvas/Items/Season_1/Stars/Score_Label: active \"0/15\"", Show("GemsScene/Canvas/Items/Season_1/Stars/Score_Label"));

        // A drag to the left settles on the next season's page.
        Transform items = GameObject.Find("GemsScene").transform.Find("Canvas/Items");
        TestGame.Cmd("drag 900 400 500 400 0.3", "wait 1");
        Assert.InRange(items.localPosition.x, -801f, -799f);

        Click("FrontEnd_System/RewardsScreen/BottomBar/Button_Back");
        Assert.Equal("FrontEnd_System/RewardsScreen: inactive", Show("FrontEnd_System/RewardsScreen"));
        Assert.Equal(UI + "TopBar/Title: active \"Season 1: Jurassic\"", Show(UI + "TopBar/Title"));
    }

    [Fact]
    public void TheNewControlsPopupAndTheControlsPageSaveTheSteering()
    {
        const string SETTINGS = "FrontEnd_System/SettingsScreen/";
        ToCarousel("Button_Controls");
        Assert.Equal(SETTINGS + "ControlsPage: active", Show(SETTINGS + "ControlsPage"));
        Assert.Equal(SETTINGS + "ControlsPage/Button_Tilt/Tick: active", Show(SETTINGS + "ControlsPage/Button_Tilt/Tick"));

        Click(SETTINGS + "ControlsPage/Button_Buttons");
        Assert.Equal(SETTINGS + "ControlsPage/Button_Buttons/Tick: active", Show(SETTINGS + "ControlsPage/Button_Buttons/Tick"));
        Assert.Equal(SETTINGS + "ControlsPage/Button_Tilt/Tick: inactive", Show(SETTINGS + "ControlsPage/Button_Tilt/Tick"));

        // Sound off from the main page; both choices are in the saved settings.
        Click(SETTINGS + "Button_Back");
        Assert.Equal(UI + "TopBar/Title: active \"Season 1: Jurassic\"", Show(UI + "TopBar/Title"));
        Assert.Equal("FrontEnd_System/ControlsPopup: inactive", Show("FrontEnd_System/ControlsPopup"));
        Click(UI + "ButtonSlider/Button_Settings");
        Assert.Equal(SETTINGS + "MainPage: active", Show(SETTINGS + "MainPage"));
        Click(SETTINGS + "MainPage/Button_SoundOn");
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(SETTINGS + "MainPage/Button_SoundOff: active", Show(SETTINGS + "MainPage/Button_SoundOff"));

        GameSettings.SetSteeringControl(GameSettings.SteeringControl.Swipe);
        GameSettings.SetFlag(GameSettings.Flag.SoundDisabled, false);
        Assert.True(Persist.LoadSettings());
        Assert.Equal(GameSettings.SteeringControl.Buttons, GameSettings.GetSteeringControl());
        Assert.True(GameSettings.GetFlag(GameSettings.Flag.SoundDisabled));
    }

    // The "coming soon" map has no season name to show.
    [Fact]
    public void TheComingSoonMapShowsATitleWithoutASeasonName()
    {
        ToCarousel();
        for (int i = 0; i < 3; i++) {
            TestGame.Cmd("drag 1000 400 100 400 0.2", "wait 1");
        }
        Assert.Equal(5, RotateThemesController.instance.selectedThemeIndex);
        Assert.Equal(UI + "TopBar/Title: active \"Season 6\"", Show(UI + "TopBar/Title"));
        Assert.Equal(UI + "ComingSoonText: active \"Coming Soon\"", Show(UI + "ComingSoonText"));
        Assert.Equal(UI + "TopBar/Scores: inactive", Show(UI + "TopBar/Scores"));
    }
}

public class FrontEndRules
{
    public FrontEndRules()
    {
        TestGame.Reset();
    }

    // Only season 0 and the seasons bought count as bought.
    [Fact]
    public void OnlyTheSeasonsBoughtCountAsPurchased()
    {
        Assert.True(GameData.GetThemeInAppPurchased(0));
        Assert.False(GameData.GetThemeInAppPurchased(1));
        Assert.False(GameData.GetThemeAvailable(4));
        GameData.ApplyNonConsumable("season_2");
        Assert.True(GameData.GetThemeInAppPurchased(1));
        Assert.False(GameData.GetThemeInAppPurchased(2));
    }

    // A finished run of the tutorial (not one of LevelData's episodes) makes the front end show
    // the store tutorial, once.
    [Fact]
    public void FinishingTheTutorialShowsTheStoreTutorialOnce()
    {
        TestGame.Start();
        TestGame.Cmd("load Tutorial", "wait 30");
        Assert.True(Tutorial.tutorialplayed);
        Assert.Equal("FrontEnd_System/StoreTutorial: active", TestGame.Cmd("load Frontend", "wait 1", "show FrontEnd_System/StoreTutorial").Trim());
        Assert.False(Tutorial.tutorialplayed);
    }
}

// DragController on the engine's touches alone: world x is the screen x in hundredths plus the state
// that the offsets move, like the carousels' own conversions.
public class DragControllerRules
{
    readonly DragController drag = new DragController();
    readonly List<string> events = new List<string>();
    float state;

    public DragControllerRules()
    {
        TestGame.Reset();
        drag.flickStopThreshold = 100f;
        drag.rect.y = 100f;
        drag.rect.height = Screen.height - drag.rect.y;
        drag.screenToWorld = screen => new Vector3(state + screen.x / 100f, screen.y / 100f, 0f);
        drag.onTap = world => events.Add("tap " + world.x);
        drag.onDragDetected = world => events.Add("drag");
        drag.onDragOffset = world => state += world.x;
        drag.onDragComplete = world => events.Add("done");
    }

    void Frame(TouchPhase phase, float x, float y = 400f)
    {
        Input.SetTouches(new Touch { fingerId = 3, position = new Vector2(x, y), phase = phase });
        EngineHost.Step();
        drag.Update();
    }

    // The finger moves from x by step pixels a frame, then holds still for the given frames.
    void Drag(float x, float step, int frames, int hold = 0)
    {
        Frame(TouchPhase.Began, x);
        for (int i = 1; i <= frames; i++) {
            Frame(TouchPhase.Moved, x + step * i);
        }
        for (int i = 0; i < hold; i++) {
            Frame(TouchPhase.Stationary, x + step * frames);
        }
        Frame(TouchPhase.Ended, x + step * frames);
    }

    [Fact]
    public void ATouchThatHardlyMovesIsATap()
    {
        Frame(TouchPhase.Began, 500f);
        Assert.True(drag.IsActive());
        Frame(TouchPhase.Moved, 505f);
        Frame(TouchPhase.Ended, 505f);
        Assert.False(drag.IsActive());
        Assert.Equal(new[] { "tap 5.05" }, events);
        Assert.Equal(0f, state);

        // Not below the rect, nor while disabled.
        Frame(TouchPhase.Began, 500f, 50f);
        Frame(TouchPhase.Ended, 500f, 50f);
        drag.SetEnabled(false);
        Frame(TouchPhase.Began, 500f);
        Frame(TouchPhase.Ended, 500f);
        Assert.Single(events);
    }

    [Fact]
    public void ADragKeepsThePointUnderTheFingerUnderIt()
    {
        float grabbed = state + 6f;
        Drag(600f, -20f, 10);
        Assert.Equal(new[] { "drag", "done" }, events);
        Assert.False(drag.IsActive());
        // The finger ends at x 400: the content under it is still what it grabbed.
        Assert.Equal(grabbed, state + 4f, 3);

        // Disabling mid-drag drops the finger without completing.
        events.Clear();
        Frame(TouchPhase.Began, 600f);
        Frame(TouchPhase.Moved, 500f);
        drag.SetEnabled(false);
        Assert.False(drag.IsActive());
        drag.SetEnabled(true);
        Frame(TouchPhase.Ended, 500f);
        Assert.Equal(new[] { "drag" }, events);
    }

    [Fact]
    public void AFlickGivesTheVelocityAtReleaseCappedAtTheThreshold()
    {
        // 20 pixels a frame to the left: 0.2 world units a frame, 12 a second, content moving left.
        Drag(800f, -20f, 15);
        Assert.Equal(12f, drag.GetFlickVelocity().x, 1);
        Assert.Equal(0f, drag.GetFlickVelocity().y, 3);

        drag.flickStopThreshold = 5f;
        Assert.Equal(5f, drag.GetFlickVelocity().x, 3);
        drag.Clear();
        Assert.Equal(0f, drag.GetFlickVelocity().x);

        // Moving right and holding still before letting go is no flick.
        drag.flickStopThreshold = 100f;
        Drag(300f, 20f, 15);
        Assert.Equal(-12f, drag.GetFlickVelocity().x, 1);
        Drag(300f, 20f, 15, 30);
        Assert.Equal(0f, drag.GetFlickVelocity().x, 1);
    }
}
