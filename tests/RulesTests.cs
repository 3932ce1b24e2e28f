/*
 * Tests the game's rules directly on its static classes; each test class resets the host in its
 * constructor, so every test starts clean. GameDataRules builds binary saves in each older layout
 * with LoadSave and checks what Load makes of them, then covers Persist's file fallbacks, unlocks,
 * presents, trials, run rewards and purchases. LoadEpisode and Run set up just enough of a level
 * for the coin rules. GameSettingsRules checks settings versions, PlayerInputRules feeds touches,
 * tilt and axes to PlayerInput one frame at a time, and QualityRules feeds frames of fixed length
 * to QualityManager and the light fade.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the game rests on: GameData's saves, unlocks, presents, trials, coins and stars;
// GameSettings; Persist's fallbacks; the three steering modes; quality management.
public class GameDataRules
{
    public GameDataRules()
    {
        // xUnit creates a new instance for every test, so Reset runs before each one.
        TestGame.Reset();
    }

    // A save in the layout Load reads for that version: best times for the first timedLevels
    // levels with that many stars each, all three gems of level 0, skin 31 (and 40 from 1.15 on)
    // and helmet 3 owned and selected, themes 1 and 2 unlocked.
    static bool LoadSave(ushort major, ushort minor, int timedLevels = 0, byte stars = 0, int runs = 0,
                         int presents = 0, int trials = 0, double hoursSincePresent = 0)
    {
        // Major version 0 saves hold 23 levels and later ones 29; the star and time arrays below
        // take that length.
        int levels = major == 0 ? 23 : 29;
        MemoryStream stream = new MemoryStream();
        BinaryWriter w = new BinaryWriter(stream);
        // The nonce is written as a uint and then major and minor as ushorts, which is why byte 4
        // holds the major and byte 6 the minor in RefusesBadOrShortSaves.
        w.Write(0xDEADD0D0); w.Write(major); w.Write(minor);
        w.Write((uint)GameData.GameFlag.TutorialCompleted);
        w.Write(1000); w.Write(200);                       // coins earned, by ad
        // Fields added in 1.14 and 1.15 are written only for those minors, so the layout matches
        // each version; these checks look at the minor alone.
        if (minor >= 14) { w.Write(30); w.Write(4); }       // by star bonus, by present
        w.Write(50000); w.Write(700);                      // purchased, spent
        if (minor >= 14) {
            // The last present time, as UTC ticks, set hoursSincePresent back from now.
            w.Write(DateTime.UtcNow.AddHours(-hoursSincePresent).Ticks);
            w.Write(runs); w.Write(presents);
        }
        if (minor >= 15) { w.Write(trials); }
        w.Write(1234u);                                    // distance
        if (minor >= 15) { w.Write(56u); }                 // skiing
        w.Write(0x6u);                                     // themes unlocked
        // The skin byte is followed by 6 owned-skin bytes from 1.15 on and 4 before that, taken
        // from the start of the same array.
        w.Write((byte)31); w.Write(new byte[] { 0x01, 0, 0, 0x80, 0, 0x01 }, 0, minor >= 15 ? 6 : 4);
        w.Write((byte)3); w.Write((byte)0x09);
        // Three bits per level, rounded up to whole bytes: 29 levels give (87 + 7) / 8 = 11 bytes,
        // and 0x07 sets the first three bits, which are level 0's gems.
        byte[] gems = new byte[(levels * 3 + 7) / 8];
        gems[0] = 0x07;
        w.Write(gems);
        // Stars first, then best times, one of each per level; timed levels get 60 + i seconds, so
        // level 4 gets 64.
        for (int i = 0; i < levels; ++i) { w.Write(i < timedLevels ? stars : (byte)0); }
        for (int i = 0; i < levels; ++i) { w.Write(i < timedLevels ? 60f + i : 0f); }
        // 12 ushort values from 1.15 on, 11 before that.
        for (int i = 0; i < (minor >= 15 ? 12 : 11); ++i) { w.Write((ushort)i); }
        w.Write(0xDEADD0D0);
        // Rewound so that Load reads from the first byte.
        stream.Position = 0;
        return GameData.Load(stream);
    }

    static string[] SaveFiles()
    {
        // The search is recursive because the save may sit in any subdirectory of the data
        // directory.
        return Directory.GetFiles(TestGame.DataDir, "savegame.*", SearchOption.AllDirectories);
    }

    [Fact]
    public void SaveThenLoadKeepsProgress()
    {
        GameData.SetFlag(GameData.GameFlag.WickTutorialShown, true);
        GameData.SetSkinOwned(40);
        GameData.SetCurrentSkin(40);
        GameData.SetHelmetOwned(6);
        GameData.SetCurrentHelmet(6);
        GameData.SetThemeUnlocked(4);
        GameData.AddPresentCoins(1000, false);
        GameData.SpendCoins(300);
        // Saved to memory, so no file is involved.
        MemoryStream saved = new MemoryStream();
        GameData.Save(saved);

        TestGame.Reset();
        // After the reset skin 40 is no longer owned, so the checks below show what the load
        // restored.
        Assert.False(GameData.GetSkinOwned(40));
        Assert.True(GameData.Load(new MemoryStream(saved.ToArray())));

        Assert.True(GameData.GetFlag(GameData.GameFlag.WickTutorialShown));
        Assert.False(GameData.GetFlag(GameData.GameFlag.TutorialCompleted));
        // Skin 0 stays owned alongside 40, while 39 was never owned.
        Assert.True(GameData.GetSkinOwned(40) && GameData.GetSkinOwned(0) && !GameData.GetSkinOwned(39));
        Assert.Equal(40, GameData.GetCurrentSkin());
        // With helmet 6 added the count is 2, so one helmet is owned from the start.
        Assert.Equal(2, GameData.GetOwnedHelmetCount());
        Assert.Equal(6, GameData.GetCurrentHelmet());
        Assert.True(GameData.GetThemeUnlocked(4));
        // 1000 added and 300 spent leave 700.
        Assert.Equal(700, GameData.GetTotalCoinCount());
    }

    [Theory]
    [InlineData(0, 13)]
    [InlineData(1, 13)]
    [InlineData(1, 14)]
    [InlineData(1, 15)]
    public void LoadsEachOlderSaveVersion(int major, int minor)
    {
        // A whole theme (Jurassic, levels 0-4) at three stars.
        Assert.True(LoadSave((ushort)major, (ushort)minor, 5, 3));

        // Before 1.14 the star bonus was not stored: it is worked out from the stars.
        int bonusAndPresent = minor >= 14 ? 30 + 4 : LevelData.starBonusAmount[0];
        // For 1.15 this is 1000 + 200 + 30 + 4 + 50000 - 700 = 50534.
        Assert.Equal(1000 + 200 + bonusAndPresent + 50000 - 700, GameData.GetTotalCoinCount());
        Assert.True(GameData.GetFlag(GameData.GameFlag.TutorialCompleted));
        // Five levels at three stars make 15; level 4's time is 60 + 4, and level 5 has none.
        Assert.Equal(15, GameData.GetStarsTotal());
        Assert.Equal(64f, GameData.GetBestTime(4));
        Assert.Equal(0f, GameData.GetBestTime(5));
        // The gem comes first and the level second: gem 2 of level 0 is bit 2 and set, while gem 0
        // of level 1 is bit 3 and clear.
        Assert.True(GameData.GetGemCollected(2, 0));
        Assert.False(GameData.GetGemCollected(0, 1));
        Assert.True(GameData.GetThemeUnlocked(2) && !GameData.GetThemeUnlocked(3));
        Assert.Equal(31, GameData.GetCurrentSkin());
        Assert.True(GameData.GetSkinOwned(31));
        // Skin 40 is owned only when the longer 1.15 skin bytes were written.
        Assert.Equal(minor >= 15, GameData.GetSkinOwned(40));
        Assert.Equal(3, GameData.GetCurrentHelmet());
        Assert.True(GameData.GetHelmetOwned(3) && !GameData.GetHelmetOwned(2));
    }

    [Fact]
    public void RefusesBadOrShortSaves()
    {
        byte[] good;
        // A save of the reset state in the current version is the baseline.
        using (MemoryStream s = new MemoryStream()) { GameData.Save(s); good = s.ToArray(); }

        Func<byte[], bool> load = bytes => GameData.Load(new MemoryStream(bytes));
        // Each case clones the good bytes and changes only one byte.
        Func<int, byte, byte[]> with = (at, value) => { byte[] b = (byte[])good.Clone(); b[at] = value; return b; };

        Assert.True(load(good));
        Assert.False(load(with(0, 0x00)));                       // nonce
        Assert.False(load(with(6, 12)));                         // version 1.12
        Assert.False(load(with(6, 16)));                         // version 1.16
        Assert.False(load(with(4, 2)));                          // version 2.15
        Assert.False(load(with(good.Length - 1, 0x00)));         // end nonce
        // Cut to 70 bytes, the read runs out of data and throws an IOException instead of
        // returning false.
        Assert.ThrowsAny<IOException>(() => load(good.Take(70).ToArray()));   // in the themes field
    }

    [Fact]
    public void PersistFallsBackToTmpAndOldFiles()
    {
        // Two saves, at 100 and then 150 coins, leave the earlier one as savegame.old and no
        // savegame.tmp behind.
        GameData.AddPresentCoins(100, false);
        Assert.True(Persist.SaveGame());
        GameData.AddPresentCoins(50, false);
        Assert.True(Persist.SaveGame());
        // Single fails unless exactly one savegame.dat exists.
        string dir = Path.GetDirectoryName(SaveFiles().Single(f => f.EndsWith("savegame.dat")));
        string dat = Path.Combine(dir, "savegame.dat"), tmp = Path.Combine(dir, "savegame.tmp"), old = Path.Combine(dir, "savegame.old");
        Assert.True(File.Exists(old) && !File.Exists(tmp));

        Assert.True(Persist.LoadGame());
        Assert.Equal(150, GameData.GetTotalCoinCount());

        // A bad savegame.dat: the previous save is loaded.
        File.WriteAllBytes(dat, Enumerable.Range(0, 80).Select(i => (byte)i).ToArray());
        Assert.True(Persist.LoadGame());
        // The 80 junk bytes fail to load, so the 100 coins of savegame.old come back.
        Assert.Equal(100, GameData.GetTotalCoinCount());

        // A save interrupted after writing savegame.tmp: it is loaded and becomes savegame.dat.
        File.Delete(dat);
        // With savegame.dat gone and the old save moved to savegame.tmp, LoadGame reads the tmp
        // file and renames it; the 7 coins added in memory are replaced by the loaded 100.
        File.Move(old, tmp);
        GameData.AddPresentCoins(7, false);
        Assert.True(Persist.LoadGame());
        Assert.Equal(100, GameData.GetTotalCoinCount());
        Assert.True(File.Exists(dat) && !File.Exists(tmp));

        // No good file: a save cut short is never half-loaded on start.
        GameData.SetFlag(GameData.GameFlag.TutorialCompleted, true);
        GameData.AddCheatCoins();
        byte[] bytes = File.ReadAllBytes(dat);
        // 16 + 64 bytes keep the start of the save but cut off the rest.
        File.WriteAllBytes(dat, bytes.Take(16 + 64).ToArray());
        File.Delete(old);
        // With savegame.old deleted, no file loads; after the type initializer runs again, the
        // coin total is 0 and the flag is clear, so nothing from the cut-short read remains.
        Assert.False(Persist.LoadGame());
        typeof(GameData).TypeInitializer.Invoke(null, null);
        Assert.Equal(0, GameData.GetTotalCoinCount());
        Assert.False(GameData.GetFlag(GameData.GameFlag.TutorialCompleted));
    }

    [Fact]
    public void LevelsUnlockInOrderAndFirstOfEachTheme()
    {
        // In a fresh state levels 0 and 5 are open and level 1 is not; level 5 is open as the
        // first level of its theme.
        Assert.True(GameData.IsLevelUnlocked(0));
        Assert.False(GameData.IsLevelUnlocked(1));
        Assert.True(GameData.IsLevelUnlocked(5));
        Assert.Equal(0, GameData.GetLastUnlockedLevel());

        // Levels 0-15 done: 16 opens, 17 is first of its theme, 18 stays locked.
        LoadSave(1, 15, 16, 1);
        // 16 is the next level after those finished, and 17 is the last unlocked.
        Assert.True(GameData.IsLevelUnlocked(16));
        Assert.False(GameData.IsLevelUnlocked(18));
        Assert.Equal(17, GameData.GetLastUnlockedLevel());

        // With all 29 finished, the last unlocked level is 28.
        LoadSave(1, 15, 29, 1);
        Assert.Equal(28, GameData.GetLastUnlockedLevel());
    }

    [Fact]
    public void ThemesAreAvailableWhenUnlockedOrBought()
    {
        // Theme 0 is always available; theme 1 becomes available once unlocked.
        Assert.True(GameData.GetThemeAvailable(0));
        Assert.False(GameData.GetThemeAvailable(1));

        GameData.SetThemeUnlocked(1);
        Assert.True(GameData.GetThemeAvailable(1));
        Assert.False(GameData.GetThemeAvailable(2));

        // Buying season_3 makes theme 2 available without unlocking it, and season_all also makes
        // theme 3 available.
        GameData.ApplyNonConsumable("season_3");
        Assert.True(GameData.GetThemeAvailable(2));
        Assert.False(GameData.GetThemeAvailable(3));
        Assert.False(GameData.GetThemeUnlocked(2));

        GameData.ApplyNonConsumable("season_all");
        Assert.True(GameData.GetThemeAvailable(3));
    }

    [Fact]
    public void PresentComesAfterTwoRunsThenEverySixHours()
    {
        // A fresh state has no runs, so no present is offered.
        Assert.False(GameData.IsPresentAvailable());

        // After two runs and no presents one is offered; both present credits count whatever the
        // flag, giving 1000 + 200 + 30 + 4 + 50000 - 700 + 2000 = 52534, and SetPresentAwarded
        // withdraws the present.
        LoadSave(1, 15, runs: 2, presents: 0);
        Assert.True(GameData.IsPresentAvailable());
        GameData.AddPresentCoins(1000, false);
        GameData.AddPresentCoins(1000, true);
        GameData.SetPresentAwarded();
        Assert.False(GameData.IsPresentAvailable());
        Assert.Equal(1000 + 200 + 30 + 4 + 50000 - 700 + 2000, GameData.GetTotalCoinCount());

        // Once a present has been given, the time since then decides: 5.9 hours is too soon even
        // after 9 runs, while 6.1 hours is enough with no runs at all.
        LoadSave(1, 15, runs: 9, presents: 1, hoursSincePresent: 5.9);
        Assert.False(GameData.IsPresentAvailable());
        LoadSave(1, 15, presents: 1, hoursSincePresent: 6.1);
        Assert.True(GameData.IsPresentAvailable());
    }

    [Fact]
    public void TrialNeedsFiveRunsFirstThenThree()
    {
        // With no trial yet 4 runs are too few; after one trial, 3 runs are enough, and
        // SetTrialAwarded withdraws the trial.
        LoadSave(1, 15, runs: 4, trials: 0);
        Assert.False(GameData.IsTrialAvailable());

        LoadSave(1, 15, runs: 3, trials: 1);
        Assert.True(GameData.IsTrialAvailable());
        GameData.SetTrialAwarded();
        Assert.False(GameData.IsTrialAvailable());
    }

    [Fact]
    public void TrialRunUsesTrialSkinAndHelmetAndCountsNothing()
    {
        // Trial mode swaps in trialSkin and trialHelmet as the current ones.
        GameData.trialSkin = 12;
        GameData.trialHelmet = 5;
        GameData.SetTrialRunMode(true);
        Assert.Equal(12, GameData.GetCurrentSkin());
        Assert.Equal(5, GameData.GetCurrentHelmet());

        // In trial mode, applying the level's results writes no save file.
        GameData.ApplyLevelAchievements();
        Assert.Empty(SaveFiles());

        // Leaving trial mode restores skin 0 and helmet 0 of the reset state.
        GameData.SetTrialRunMode(false);
        Assert.Equal(0, GameData.GetCurrentSkin());
        Assert.Equal(0, GameData.GetCurrentHelmet());
    }

    // The episode's scene loaded, with the HUD's timer and the game manager that the coin rules
    // read (their own Awake/Start are not needed here).
    static HudManager LoadEpisode(string level)
    {
        // Play Games is initialised with a default configuration and activated before the level
        // loads.
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build());
        GooglePlayGames.PlayGamesPlatform.Activate();
        // The scene is registered with an empty builder, so the loaded level holds no objects and
        // the HUD and manager are created by hand below.
        EngineHost.RegisterScene(level, () => { });
        Application.LoadLevel(level);
        EngineHost.Step();
        GameObject hud = new GameObject("HUD");
        // Both objects stay inactive, and their static instances are assigned directly.
        hud.SetActive(false);
        HudManager.instance = hud.AddComponent<HudManager>();
        GameObject manager = new GameObject("GameManager");
        manager.SetActive(false);
        GameManager.instance = manager.AddComponent<GameManager>();
        return HudManager.instance;
    }

    static void Run(HudManager hud, int timer, float seconds)
    {
        // The timer choice is set before StartTimer, the engine then runs for the given seconds,
        // and StopTimer ends the run, so results are read after it.
        TimerSelectScreen.levelTimer = timer;
        hud.StartTimer();
        EngineHost.Run(seconds);
        hud.StopTimer();
    }

    [Theory]
    [InlineData(-1, false, 0)]
    [InlineData(2, false, 104)]    // 3 stars * 10 + (65 - 50.1) s * 5
    [InlineData(2, true, 126)]     // times 1.1 for each of seasons 4 and 5 all gems collected
    public void BonusCoinsForStarsAndSecondsUnderTheTimer(int timer, bool allGems, int expected)
    {
        // Timer -1 pays nothing, timer 2 pays for stars and for seconds under it, and the season 4
        // and 5 gem flags, set together, apply both multipliers.
        HudManager hud = LoadEpisode("Jurassic_01");
        GameManager.instance.T4_GemAllCollected_COIN = allGems;
        GameManager.instance.T5_GemAllCollected_COIN = allGems;
        Run(hud, timer, 50.1f);
        Assert.Equal(expected, GameData.GetBonusCoinsCount());
    }

    [Fact]
    public void FinishedRunsKeepBestTimeStarsAndStarBonus()
    {
        // Four levels at three stars leave the season one level short; Jurassic_05 is level 4.
        LoadSave(1, 15, 4, 3);          // Jurassic 1-4 at three stars
        int coins = GameData.GetTotalCoinCount();
        HudManager hud = LoadEpisode("Jurassic_05");

        // Timer 0 at 80.1 s earns one star, making 12 + 1 = 13, and pays 10 coins for the star
        // plus 24 more; the results are written to savegame.dat.
        Run(hud, 0, 80.1f);
        GameData.ApplyLevelAchievements();
        Assert.Equal(80.1f, GameData.GetBestTime(4), 2);
        Assert.Equal(1, GameData.GetStarCount(4));
        Assert.Equal(13, GameData.GetStarsTotal());
        Assert.Equal(coins += 10 + 24, GameData.GetTotalCoinCount());
        Assert.False(Frontend.starRewardComplete);
        Assert.Contains(SaveFiles(), f => f.EndsWith("savegame.dat"));

        // The season's last three stars: its star bonus is paid once.
        Run(hud, 2, 60.1f);
        // Timer 2 at 60.1 s gives three stars and completes 15, so the season's star bonus is paid
        // once, together with 30 + 24, and starRewardComplete is set.
        GameData.ApplyLevelAchievements();
        Assert.Equal(60.1f, GameData.GetBestTime(4), 2);
        Assert.Equal(15, GameData.GetStarsTotal());
        Assert.True(Frontend.starRewardComplete);
        Assert.Equal(coins += 30 + 24 + LevelData.starBonusAmount[0], GameData.GetTotalCoinCount());

        // A slower run at a lower target keeps the best time and stars.
        Run(hud, 1, 70.1f);
        // Timer 1 at 70.1 s still pays 20 + 24 but keeps the better 60.1 s and the three stars.
        GameData.ApplyLevelAchievements();
        Assert.Equal(60.1f, GameData.GetBestTime(4), 2);
        Assert.Equal(3, GameData.GetStarCount(4));
        Assert.Equal(coins += 20 + 24, GameData.GetTotalCoinCount());
    }

    [Fact]
    public void CoinPacksAddCoinsAndCoinDoublerIsKept()
    {
        Assert.True(GameData.IsCoinPack("coinpack_c"));
        Assert.False(GameData.IsCoinPack("season_all"));

        // Two of coinpack_b make 300000, and applying a pack writes savegame.dat.
        GameData.ApplyCoinPack("coinpack_b", 2);
        Assert.Equal(300000, GameData.GetTotalCoinCount());
        Assert.Contains(SaveFiles(), f => f.EndsWith("savegame.dat"));

        // coinpack_d once and coinpack_a with quantity 0 add 50000 between them.
        GameData.ApplyCoinPack("coinpack_d", 1);
        GameData.ApplyPurchase(new IAP.InAppPurchaseReceipt { product_id = "coinpack_a", quantity = 0 });
        Assert.Equal(350000, GameData.GetTotalCoinCount());

        Assert.False(GameData.HasCoinDoubler());
        // Buying coin_doubler sets the doubler and adds no coins.
        GameData.ApplyPurchase(new IAP.InAppPurchaseReceipt { product_id = "coin_doubler", quantity = 1 });
        Assert.True(GameData.HasCoinDoubler());
        Assert.Equal(350000, GameData.GetTotalCoinCount());
    }
}

public class GameSettingsRules
{
    public GameSettingsRules()
    {
        TestGame.Reset();
    }

    [Fact]
    public void SettingsDefaultWhenNoneAreSaved()
    {
        // Without saved settings, recording is on, sound is on and steering is Swipe, and
        // LoadSettings reports false.
        Assert.True(GameSettings.GetFlag(GameSettings.Flag.RecordingEnabled));
        Assert.False(GameSettings.GetFlag(GameSettings.Flag.SoundDisabled));
        Assert.Equal(GameSettings.SteeringControl.Swipe, GameSettings.GetSteeringControl());
        Assert.False(Persist.LoadSettings());
    }

    static MemoryStream Settings(uint version, uint flags, params uint[] rest)
    {
        MemoryStream s = new MemoryStream();
        BinaryWriter w = new BinaryWriter(s);
        // The version and flags are written as uints, followed by any further uints, and the
        // stream is rewound for Load.
        w.Write(version); w.Write(flags);
        foreach (uint r in rest) { w.Write(r); }
        s.Position = 0;
        return s;
    }

    [Fact]
    public void OlderSettingsHaveNoSteeringAndNewerAreRefused()
    {
        // A version 0 file carries flags only, so steering is Unspecified.
        Assert.True(GameSettings.Load(Settings(0, (uint)GameSettings.Flag.MusicDisabled)));
        Assert.True(GameSettings.GetFlag(GameSettings.Flag.MusicDisabled));
        Assert.Equal(GameSettings.SteeringControl.Unspecified, GameSettings.GetSteeringControl());

        // Version 2 is refused and leaves the settings from the previous load unchanged.
        Assert.False(GameSettings.Load(Settings(2, 0, (uint)GameSettings.SteeringControl.Buttons)));
        Assert.True(GameSettings.GetFlag(GameSettings.Flag.MusicDisabled));
        Assert.Equal(GameSettings.SteeringControl.Unspecified, GameSettings.GetSteeringControl());
    }
}

public class PlayerInputRules
{
    public PlayerInputRules()
    {
        TestGame.Reset();
    }

    // A frame with these touches, then the player's per-frame input update.
    static float Frame(params Touch[] touches)
    {
        // The touches are set before the frame step, then PlayerInput.Update is called by hand and
        // its direction returned.
        Input.SetTouches(touches);
        EngineHost.Step();
        PlayerInput.Update();
        return PlayerInput.GetDirection();
    }

    static Touch Finger(TouchPhase phase, float x, float y)
    {
        // Every touch uses fingerId 1, so successive frames read as the same finger.
        return new Touch { fingerId = 1, phase = phase, position = new Vector2(x, y) };
    }

    [Theory]
    [InlineData(-0.1f, 1f, 0.408f)]     // tilt overrides the keys: 0.6 blended halfway with its cube
    [InlineData(0f, -0.5f, -0.5f)]      // no tilt: the Horizontal axis
    public void TiltSteersByAccelerometerElseKeys(float tilt, float axis, float expected)
    {
        // Tilt mode reads the accelerometer's x, and keys act only when there is no tilt.
        GameSettings.SetSteeringControl(GameSettings.SteeringControl.Tilt);
        Input.SetAcceleration(new Vector3(tilt, 0, 0));
        Input.SetAxis("Horizontal", axis);
        // Worked for the first case: (0.6 + 0.6³) / 2 = (0.6 + 0.216) / 2 = 0.408, compared to 3
        // decimals.
        Assert.Equal(expected, Frame(), 3);
    }

    [Fact]
    public void SwipeSteersByLeftFingerTravel()
    {
        GameSettings.SetSteeringControl(GameSettings.SteeringControl.Swipe);
        float perPixel = 0.8660254f * 2.5f / QualityManager.dpi;   // upward travel, 2.5 inches for full

        // A new touch gives 0, 64 pixels of travel give 64 * perPixel, and 200 pixels are past
        // full, so the direction is clamped to 1.
        Assert.Equal(0f, Frame(Finger(TouchPhase.Began, 200, 200)));
        Assert.Equal(64 * perPixel, Frame(Finger(TouchPhase.Moved, 200, 264)), 4);
        Assert.Equal(1f, Frame(Finger(TouchPhase.Moved, 200, 400)));
        // Past full the origin follows the finger, so turning back answers at once.
        Assert.Equal(1f - 32 * perPixel, Frame(Finger(TouchPhase.Moved, 200, 368)), 4);
        // Let go: back toward straight at 3 a second.
        Assert.Equal(1f - 32 * perPixel - 0.05f, Frame(Finger(TouchPhase.Ended, 200, 368)), 4);
        // A touch beginning at x 900 does not steer, and the decay goes on.
        Assert.Equal(1f - 32 * perPixel - 0.10f, Frame(Finger(TouchPhase.Began, 900, 200)), 4);

        // With inputDisabled set, GetDirection is 0 whatever was held.
        PlayerInput.inputDisabled = true;
        Assert.Equal(0f, PlayerInput.GetDirection());
    }

    [Fact]
    public void ButtonsSteerEitherSideOfTheSlantedLine()
    {
        GameSettings.SetSteeringControl(GameSettings.SteeringControl.Buttons);
        // The buttons sit at (200, 150) in screen pixels, and the two touches fall on either side
        // of their slanted dividing line.
        new GameObject("SteeringButtons").AddComponent<SteeringButtons>().transform.position = new Vector3(200, 150, 0);
        Touch left = Finger(TouchPhase.Stationary, 100, 300), right = Finger(TouchPhase.Stationary, 400, 100);

        float direction = 0;
        // Ten frames of the left touch reach 0.5, which is 0.05 a frame.
        for (int i = 0; i < 10; i++) { direction = Frame(left); }
        Assert.Equal(0.5f, direction, 4);
        // Against the current direction at twice the rate.
        Frame(right);
        // Two frames against the direction, at 0.1 each, take 0.5 down to 0.3.
        Assert.Equal(0.3f, Frame(right), 4);
        // Both, a touch above the buttons' quarter, or a lifted finger: back toward straight.
        Assert.Equal(0.25f, Frame(left, right), 4);
        // Each of these three frames takes 0.05 off: 0.25, then 0.20, then 0.15.
        Assert.Equal(0.20f, Frame(Finger(TouchPhase.Stationary, 100, 500)), 4);
        Assert.Equal(0.15f, Frame(Finger(TouchPhase.Ended, 100, 300)), 4);
    }
}

public class QualityRules
{
    public QualityRules()
    {
        TestGame.Reset();
    }

    // Frames that each took this long.
    static void Frames(int count, double seconds)
    {
        for (int i = 0; i < count; i++) {
            // Step is passed 1 / seconds, the frame rate a frame of that length implies; SLOW
            // gives 16.
            EngineHost.Step((float)(1 / seconds));
        }
    }

    /// <summary>
    /// Frame lengths of 1/16, 1/64 and 1/1024 of a second.
    /// </summary>
    const double SLOW = 1 / 16.0, NORMAL = 1 / 64.0, SOLID = 1 / 1024.0;

    [Fact]
    public void FourSlowBatchesInARowStepDown()
    {
        new GameObject("Global").AddComponent<QualityManager>();
        QualitySpecificAsset decor = new GameObject("Decor").AddComponent<QualitySpecificAsset>();
        // The decor is shown only at quality levels 3 to 5.
        decor.qualityMin = 3;
        decor.qualityMax = 5;
        QualityManager.EnableManagement(true);

        Frames(32 + 24, SLOW);         // the 2 s wait after a change, then three slow batches of 8
        // A normal batch breaks the run of slow batches, so the three slow ones after it are not
        // yet four in a row and the screen stays 1280 wide.
        Frames(8, NORMAL);
        Frames(24, SLOW);
        Assert.Equal(1280, Screen.width);
        Frames(8, SLOW);               // the fourth in a row: smaller screen, same quality
        Assert.Equal(960, Screen.width);
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        Assert.True(decor.gameObject.activeSelf);

        // After another wait and four slow batches, quality steps down to 2, below the decor's
        // minimum, so the decor is hidden.
        Frames(32 + 32, SLOW);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.False(decor.gameObject.activeSelf);

        // With management off, slow frames change nothing.
        QualityManager.EnableManagement(false);
        Frames(32 + 64, SLOW);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void SolidBatchesStepUpOnlyWhenAllowed()
    {
        new GameObject("Global").AddComponent<QualityManager>();
        // With the second argument false, quality stays at 3 through 128 solid batches; once
        // stepping up is allowed, one more batch raises it to 4 and targets 60 frames a second.
        QualityManager.EnableManagement(true, false);

        Frames(2048 + 128 * 8, SOLID);  // the 2 s wait, then 2^7 solid batches
        Assert.Equal(3, QualitySettings.GetQualityLevel());

        QualityManager.EnableManagement(true);
        Frames(8, SOLID);
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        Assert.Equal(60, Application.targetFrameRate);
    }

    static Light MakeLight(LightType type, float intensity)
    {
        GameObject g = new GameObject("Light");
        Light light = g.AddComponent<Light>();
        light.type = type;
        light.intensity = intensity;
        g.AddComponent<LightScreenFadeRegister>();
        return light;
    }

    [Fact]
    public void LightsFadeFromTheirOwnIntensityAndOnlySunAtLowestQuality()
    {
        ScreenFader fader = new GameObject("ScreenFader").AddComponent<ScreenFader>();
        // The lamp registers at the default quality and stays on when quality drops to 0; a point
        // light registered at level 0 is turned off, while a directional one stays on.
        Light lamp = MakeLight(LightType.Point, 2f);
        EngineHost.Step();
        QualitySettings.SetQualityLevel(0, true);
        Light lowLamp = MakeLight(LightType.Point, 2f), sun = MakeLight(LightType.Directional, 1f);
        EngineHost.Step();
        Assert.True(lamp.enabled && sun.enabled);
        Assert.False(lowLamp.enabled);

        fader.SetFadeLevel(0.5f);
        fader.SetFadeLevel(0.25f);
        // Fade levels do not compound: 0.25 after 0.5 leaves the lamp at 2 * 0.25 = 0.5 and the
        // sun at 1 * 0.25, while the disabled lamp keeps 2.
        Assert.Equal(0.5f, lamp.intensity);
        Assert.Equal(0.25f, sun.intensity);
        Assert.Equal(2f, lowLamp.intensity);
    }
}
