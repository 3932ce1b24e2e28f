using System;
using System.IO;
using UnityEngine;
using Xunit;

// An episode on the host's level scene played through the typed commands: the README's example file,
// a run failed by its timer, a restart from the pause menu, and leaving to the map.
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
    public void ExampleFilePlaysEpisodeOneFromTheCarouselToTheEndScreen()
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
        Assert.Contains("Bank: active \"" + GameData.GetTotalCoinCount().ToString("N0") + "\"", output);

        // Saved: read back from the save file.
        typeof(GameData).TypeInitializer.Invoke(null, null);
        Assert.Equal(time, GameData.GetBestTime(0));
        Assert.Equal(1, GameData.GetStarCount(0));
        Assert.True(GameData.IsLevelUnlocked(1));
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
    public void EscapePausesAndThePauseMenuRestartsTheEpisode()
    {
        StartEpisode();
        GameManager first = GameManager.instance;
        TestGame.Cmd("wait 1", "key Escape");
        Assert.True(first.IsPaused());
        Assert.True(Active("Game/Canvas/PauseMenu"));
        TestGame.Cmd("click Game/Canvas/PauseMenu/Button_Restart", "wait 1");
        Assert.NotSame(first, GameManager.instance);
        Assert.Equal("Jurassic_01", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        Assert.InRange(FlatPlayerController.instance.transform.position.x, -1f, 1f);
    }

    [Fact]
    public void ThePauseMenuLeavesToTheEpisodeMap()
    {
        StartEpisode();
        TestGame.Cmd("click " + HUD + "Button_Pause", "click Game/Canvas/PauseMenu/Button_Map", "wait 3");
        Assert.Equal("Frontend", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Active("Jurassic_LevelMap"));
    }
}
