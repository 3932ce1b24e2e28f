using System;
using System.IO;
using UnityEngine;
using Xunit;

// An episode on the host's level scene, played, failed, restarted, paused and left through the typed
// commands, as the README's example file does.
public class EpisodeHostTests
{
    const string HUD = "Game/Canvas/Hud/";

    static string[] ExampleFile()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent) {
            string path = Path.Combine(d.FullName, "host", "play-episode.txt");
            if (File.Exists(path)) {
                return File.ReadAllLines(path);
            }
        }
        throw new FileNotFoundException("host/play-episode.txt");
    }

    // Episode 1 with the first star's timer, loaded through the Bridge scene as the wick screen does,
    // up to the end of its countdown.
    static void StartEpisode()
    {
        TestGame.Start();
        LevelSelectCameraController.ForceSetSelectedLevel("Jurassic_01");
        TimerSelectScreen.levelTimer = 0;
        SceneBridge.loadFrontend = false;
        TestGame.Cmd("load Bridge", "wait 4.5");
        Assert.Equal("Jurassic_01", Application.loadedLevelName);
    }

    static bool Active(string path)
    {
        return TestGame.Cmd("show " + path).Contains(": active");
    }

    static string HudState()
    {
        foreach (string state in new[] { "HUDLevelEnd", "HUDFailed", "HUDExit", "HUDOn", "HUDEnter" }) {
            if (HudManager.instance.HUDAnimator.GetCurrentAnimatorStateInfo(0).IsName(state)) {
                return state;
            }
        }
        return null;
    }

    [Fact]
    public void ExampleFilePlaysEpisodeOneToTheEndScreenAndAnAdDoublesTheCoins()
    {
        TestGame.Start();
        string output = TestGame.Cmd(ExampleFile());

        Assert.Contains("LevelNameText: active \"Episode 1: Dino Dawn\"", output);
        Assert.Contains("Countdown: active \"3\"", output);
        Assert.True(GameManager.instance.finishedLevel);
        Assert.Equal("HUDLevelEnd", HudState());
        // Four small coins, a large and a blue one, less the ten the enemy knocked out.
        Assert.Contains("Score/Value: active \"144\"", output);
        float time = GameData.GetBestTime(0);
        Assert.InRange(time, 12f, 20f);
        Assert.Contains("Time/Value: active \"" + time.ToString("F2") + "\"", output);
        Assert.Contains("BonusScore/Value: active \"+" + GameData.GetBonusCoinsCount() + "\"", output);
        Assert.Contains("Glint1: active", output);
        Assert.Contains("Glint2: inactive", output);
        Assert.Equal(1, GameData.GetStarCount(0));
        Assert.True(GameData.GetGemCollected(0, 0));
        Assert.True(GameData.IsLevelUnlocked(1));
        int total = GameData.GetTotalCoinCount();
        Assert.Contains("Bank: active \"" + total.ToString("N0") + "\"", output);

        total += 144 + GameData.GetBonusCoinsCount();
        TestGame.Cmd("click " + HUD + "EndScreen/Button_Ad", "click Game/Canvas/AdDialog/Button_Play", "wait 2");
        Assert.Equal(total, GameData.GetTotalCoinCount());
        Assert.Contains("Bank: active \"" + total.ToString("N0") + "\"", TestGame.Cmd("show " + HUD + "EndScreen/Bank"));
        Assert.False(Active("Game/Canvas/AdDialog"));
        Assert.False(Active(HUD + "EndScreen/Button_Ad"));
    }

    [Fact]
    public void SteeringOntoTheLavaKillsThePlayerAndTheFailScreenRestartsTheEpisode()
    {
        StartEpisode();
        // A swipe up on the left half steers toward +z, off the running line.
        TestGame.Cmd("wait 2", "drag 300 200 300 500 1", "wait 4");
        Assert.True(FlatPlayerController.instance.killPlayer);
        Assert.Equal("HUDFailed", HudState());
        Assert.True(Active("Camera/FailedDodo"));
        Assert.True(Active(HUD + "EndScreen/Button_Restart"));
        Assert.False(Active(HUD + "EndScreen/Button_Ad"));
        Assert.Equal(0f, GameData.GetBestTime(0));

        GameManager failed = GameManager.instance;
        TestGame.Cmd("click " + HUD + "EndScreen/Button_Restart");
        Assert.True(Active("Game/Canvas/WickScreen"));
        TestGame.Cmd("click Game/Canvas/WickScreen/Button_Star2", "wait 2");
        Assert.Equal("Jurassic_01", Application.loadedLevelName);
        Assert.NotSame(failed, GameManager.instance);
        Assert.Equal(1, TimerSelectScreen.levelTimer);
        Assert.False(FlatPlayerController.instance.killPlayer);
    }

    [Fact]
    public void HeldAtTheStartTheTimerRunsOutAndFailsTheRun()
    {
        StartEpisode();
        // Key 1 holds the player on the first checkpoint.
        TestGame.Cmd("hold Alpha1", "wait 84");
        Assert.False(FlatPlayerController.instance.killPlayer);
        TestGame.Cmd("wait 3", "release Alpha1");
        Assert.True(FlatPlayerController.instance.killPlayer);
        Assert.Equal("HUDFailed", HudState());
        Assert.InRange(FlatPlayerController.instance.transform.position.x, -1f, 1f);
    }

    [Fact]
    public void PauseStopsTheRunResumeGoesOnAndThePauseMenuRestarts()
    {
        StartEpisode();
        TestGame.Cmd("wait 1", "click " + HUD + "Button_Pause");
        Assert.True(GameManager.instance.IsPaused());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Active("Game/Canvas/PauseMenu"));
        float x = FlatPlayerController.instance.transform.position.x;
        TestGame.Cmd("wait 2");
        Assert.Equal(x, FlatPlayerController.instance.transform.position.x);

        TestGame.Cmd("click Game/Canvas/PauseMenu/Button_Resume", "wait 1");
        Assert.False(GameManager.instance.IsPaused());
        Assert.False(Active("Game/Canvas/PauseMenu"));
        Assert.True(FlatPlayerController.instance.transform.position.x > x + 4);

        // Escape pauses too.
        GameManager first = GameManager.instance;
        TestGame.Cmd("key Escape", "click Game/Canvas/PauseMenu/Button_Restart", "wait 1");
        Assert.NotSame(first, GameManager.instance);
        Assert.Equal(1f, Time.timeScale);
        Assert.InRange(FlatPlayerController.instance.transform.position.x, -1f, 1f);
    }

    [Theory]
    [InlineData("Button_Menu", "FrontEnd_System/HomeScreen")]
    [InlineData("Button_Shop", "StoreScene")]
    [InlineData("Button_Map", "Jurassic_LevelMap")]
    public void ThePauseMenuLeavesToTheMenuShopOrMap(string button, string shown)
    {
        StartEpisode();
        try {
            TestGame.Cmd("click " + HUD + "Button_Pause", "click Game/Canvas/PauseMenu/" + button, "wait 3");
            Assert.Equal("Frontend", Application.loadedLevelName);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Active(shown));
        }
        finally {
            // Static fields without an initializer outlive TestGame.Reset.
            Frontend.targetLocation = Frontend.Location.MainMenu;
        }
    }
}
