/*
 * Plays levels through the host with TestGame.Cmd scripts and frame stepping, and builds small
 * scenes by hand to test single components: the sorted list, jump magnets, rails, patrols,
 * pickups, fog zones, letterboxing and the camera. Helpers find objects by scene path, read UI
 * text and whether it is shown, and step frames until a condition holds or a time limit runs out.
 * PlayToEnd is the shared route to an end screen: it primes star data through reflection, sets the
 * timer and the level, loads it and waits up to 40 seconds. Each test starts from TestGame.Start
 * or TestGame.Reset, so the static singletons it reads belong to that run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Playing an episode through the level's real components on the host's level scene (the course of
// host/LevelScene.cs), and the rules those rest on: rails, jump magnets, the sorted list, camera zones,
// ground tags, patrols, spawned pickups, fog zones and letterboxing.
public class LevelTests
{
    /// <summary>
    /// Path prefixes of the front end and the in-game HUD, which the tests join to child paths.
    /// </summary>
    const string UI = "FrontEnd_System/";
    const string HUD = "Game/Canvas/Hud/";

    static Transform Find(string path)
    {
        return Host.Commands.Find(path).transform;
    }

    static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    static bool Active(string path)
    {
        return Find(path).gameObject.activeInHierarchy;
    }

    static bool SteeringShown()
    {
        // Expects exactly two buttons; with one shown and one hidden the steering counts as not
        // shown.
        Transform buttons = SteeringButtons.instance.transform;
        Assert.Equal(2, buttons.childCount);
        return buttons.GetChild(0).gameObject.activeInHierarchy && buttons.GetChild(1).gameObject.activeInHierarchy;
    }

    static FlatPlayerController Player
    {
        get { return FlatPlayerController.instance; }
    }

    // Frames until done, at most the seconds given.
    static void Until(Func<bool> done, float seconds)
    {
        // Each pass steps one frame and the limit counts 60 frames per second, so Until(done, 40)
        // fails after 2400 frames.
        for (int i = 0; !done(); i++) {
            Assert.True(i < seconds * 60, "timed out");
            EngineHost.Step();
        }
    }

    // Commands whose clicks all reach their buttons.
    static void Do(params string[] lines)
    {
        // Any output from the script fails the assertion, so Do suits scripts of waits, clicks,
        // keys and loads that print nothing when they succeed.
        Assert.Equal("", TestGame.Cmd(lines));
    }

    static float FadeLevel()
    {
        // The overlay image's alpha is the fade, where 0 means fully clear.
        return FadeOverlay.instance.GetComponent<Image>().color.a;
    }

    // An episode loaded straight (as the Bridge scene does), played to its end screen, with the
    // levels before threeStarLevels held at three stars.
    static void PlayToEnd(int timer, string level = "Jurassic_01", int threeStarLevels = 0)
    {
        TestGame.Start();
        // The level stars live in the private current object of GameData; setting the first
        // threeStarLevels entries to 3 marks those levels finished at three stars before the run.
        object current = typeof(GameData).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        byte[] stars = (byte[])current.GetType().GetField("stars", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(current);
        for (int i = 0; i < threeStarLevels; i++) {
            stars[i] = 3;
        }
        // -1 is what the no-timer choice sets, as the restart test shows.
        TimerSelectScreen.levelTimer = timer;
        // The selection is forced because loading the level straight skips the map that would
        // otherwise select it.
        LevelSelectCameraController.ForceSetSelectedLevel(level);
        Do("load " + level);
        Until(() => Active(HUD + "EndScreen"), 40);
    }

    [Fact]
    public void TheWickScreenGoesBackToTheMap()
    {
        TestGame.Start();
        // Home, controls popup, theme start and level start are clicked in turn, each after a
        // short wait so that its screen has appeared.
        Do("wait 0.5", "click " + UI + "HomeScreen/Button_Play", "wait 0.5", "click " + UI + "ControlsPopup/Button_OK",
           "wait 0.5", "click " + UI + "ThemeUI/BottomBar/Button_Start", "wait 1",
           "click " + UI + "LevelScreen/LevelBottomBar/Button_Start", "wait 1");
        Assert.True(Active(UI + "WickScreen"));
        Do("click " + UI + "WickScreen/Button_Back", "wait 0.5");
        Assert.False(Active(UI + "WickScreen"));
        Assert.True(Active(UI + "LevelScreen"));
        // The level map is still loaded behind the level screen.
        Assert.NotNull(GameObject.Find("Jurassic_LevelMap"));
    }

    [Fact]
    public void LeavingTheEndScreenForTheMapShowsTheNextEpisodeUnlocked()
    {
        // Even with no timer, the run ends on the end screen.
        PlayToEnd(-1);
        Do("wait 1", "click " + HUD + "EndScreen/Button_Map", "wait 2");
        Assert.Equal("Frontend", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Jurassic_LevelMap"));
        // Back on the map, the pending unlock notice has been cleared to -1 and the level screen
        // names episode 2 with the display name of level 1.
        Assert.Equal(-1, Frontend.notifyLevelUnlocked);
        Assert.Equal("Episode 2: " + LevelData.GetLevelDisplayName(1), Text(UI + "LevelScreen/LevelTopBar/LevelNameText"));
        // The screen fade has fully cleared.
        Assert.Equal(0.0f, FadeLevel());
    }

    [Fact]
    public void FinishingASeasonsLastEpisodeShowsItsStarBonusGoingInThenTheNextSeasonsNotice()
    {
        // Three stars on the last episode complete the season: the bank shows its bonus going in.
        PlayToEnd(2, "Jurassic_05", 4);
        // When the end screen opens, the bank shows the total minus the first season's star bonus;
        // three seconds later, with the star reward shown, it has counted up to the full total.
        int bank = GameData.GetTotalCoinCount();
        Assert.Equal((bank - LevelData.starBonusAmount[0]).ToString("N0"), Text(HUD + "EndScreen/Bank"));
        Do("wait 3");
        Assert.True(Active("Game/Canvas/StarReward"));
        Assert.Equal(bank.ToString("N0"), Text(HUD + "EndScreen/Bank"));

        Do("click " + HUD + "EndScreen/Button_Shop", "wait 2");
        Assert.Equal("Frontend", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("StoreScene"));
        // The theme unlock notice is no longer pending once the store is open.
        Assert.False(Frontend.notifyThemeUnlock);
        Assert.Equal(0.0f, FadeLevel());
        // Back on the carousel, it shows the next season with its notice.
        Do("click StoreScene/Button_Back", "wait 1");
        Assert.Equal("Season 2: Cretaceous", Text(UI + "ThemeUI/TopBar/Title"));
        Assert.True(Active(UI + "ThemeUI/DLCNotificationPopout"));
        Assert.StartsWith("Congratulations you have completed the Jurassic Season!", Text(UI + "ThemeUI/DLCNotificationPopout/Text"));
    }

    [Fact]
    public void KilledRunFailsAndRestartsFromTheWickScreen()
    {
        TestGame.Start();
        LevelSelectCameraController.ForceSetSelectedLevel("Jurassic_01");
        Do("load Jurassic_01");
        // Kept so that the restart can be recognised by a different GameManager instance.
        GameManager first = GameManager.instance;

        Do("wait 6");
        Assert.True(Player.transform.position.x > 5);
        GameObject trails = Player.GetComponent<ActivateSpeedTrails>().trails[0];
        // Boost turns the speed trails on for between 3.4 and 3.6 seconds.
        Player.Boost();
        Assert.True(trails.activeSelf);
        Do("wait 3.4");
        Assert.True(trails.activeSelf);
        Do("wait 0.2");
        Assert.False(trails.activeSelf);

        // What the course's lava sends.
        Do("send Player Die");
        // Die sets killPlayer at once; three seconds later the failed dodo and the end screen
        // show, without the bank, and no best time is kept for level 0.
        Assert.True(Player.killPlayer);
        Do("wait 3");
        Assert.True(Active("Camera/FailedDodo"));
        Assert.True(Active(HUD + "EndScreen"));
        Assert.False(Active(HUD + "EndScreen/Bank"));
        Assert.Equal(0.0f, GameData.GetBestTime(0));

        // Restart goes through the wick screen rather than straight into the level, and the score
        // is hidden meanwhile.
        Do("click " + HUD + "EndScreen/Button_Restart");
        Assert.True(Active("Game/Canvas/WickScreen"));
        Assert.False(Active(HUD + "Score"));
        Do("click Game/Canvas/WickScreen/Button_NoTimer");
        // Waits up to one second of frames for the reloaded level's new GameManager.
        Until(() => GameManager.instance != null && GameManager.instance != first, 1);
        Assert.Equal("Jurassic_01", Application.loadedLevelName);
        // The no-timer button left the timer at -1, and the fresh run starts alive near x 0.
        Assert.Equal(-1, TimerSelectScreen.levelTimer);
        Assert.False(Player.killPlayer);
        Assert.True(Player.transform.position.x < 1);

        Do("wait 6");
        Assert.True(Player.transform.position.x > 5);
        Assert.False(Active("Camera/FailedDodo"));
    }

    [Fact]
    public void PauseStopsTheRunAndHidesTheSteeringButtonsUntilResumed()
    {
        TestGame.Start();
        // Buttons steering is set before the load so that the buttons appear in the run.
        GameSettings.SetSteeringControl(GameSettings.SteeringControl.Buttons);
        Do("load Jurassic_01", "wait 5");
        Assert.True(SteeringShown());

        Do("key Escape");
        Assert.True(GameManager.instance.IsPaused());
        // Pausing sets the time scale to 0, so neither the player nor the HUD time moves during
        // the one-second wait below.
        Assert.Equal(0.0f, Time.timeScale);
        Assert.True(Active("Game/Canvas/PauseMenu"));
        Assert.False(SteeringShown());
        float x = Player.transform.position.x;
        string time = Text(HUD + "Time/Value");
        Do("wait 1");
        Assert.Equal(x, Player.transform.position.x);
        Assert.Equal(time, Text(HUD + "Time/Value"));

        Do("click Game/Canvas/PauseMenu/Button_Resume", "wait 0.5");
        Assert.False(GameManager.instance.IsPaused());
        Assert.Equal(1.0f, Time.timeScale);
        Assert.False(Active("Game/Canvas/PauseMenu"));
        Assert.True(SteeringShown());
        // After half a second at normal speed, the player has moved on by more than two units.
        Assert.True(Player.transform.position.x > x + 2);

        // Other steering hides them.
        GameSettings.SetSteeringControl(GameSettings.SteeringControl.Tilt);
        // Pausing and resuming with tilt steering set leaves the buttons hidden.
        Do("key Escape", "click Game/Canvas/PauseMenu/Button_Resume");
        Assert.False(SteeringShown());
    }

    [Fact]
    public void WatchingTheAdDoublesTheRunsCoins()
    {
        // Timer 2 pays bonus coins, which is why the run's coins exceed 50.
        PlayToEnd(2);
        int bank = GameData.GetTotalCoinCount();
        int run = GameData.GetLevelCoinCount() + GameData.GetBonusCoinsCount();
        Assert.True(run > 50);
        Assert.Equal(bank.ToString("N0"), Text(HUD + "EndScreen/Bank"));

        // Watching the ad adds the run's coins to the total at once, while the bank text counts
        // up: after 0.5 s it lies strictly between the old and new totals, and after one more
        // second it shows the new total.
        Do("wait 1", "click " + HUD + "EndScreen/Button_Ad", "wait 0.5", "click Game/Canvas/AdDialog/Button_Play");
        Assert.Equal(bank + run, GameData.GetTotalCoinCount());
        Do("wait 0.5");
        // Grouping commas are removed before the N0 text is parsed.
        int shown = int.Parse(Text(HUD + "EndScreen/Bank").Replace(",", ""));
        Assert.InRange(shown, bank + 1, bank + run - 1);
        Do("wait 1");
        Assert.Equal((bank + run).ToString("N0"), Text(HUD + "EndScreen/Bank"));
        Assert.False(Active("Game/Canvas/AdDialog"));
    }

    static GameObject At(string name, float x, float y, float z, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        // Parenting with worldPositionStays false and then setting the position makes x, y and z
        // world coordinates, even under a moved parent.
        g.transform.SetParent(parent, false);
        g.transform.position = new Vector3(x, y, z);
        return g;
    }

    [Fact]
    public void SortedListGivesThoseInRangeInOrder()
    {
        TestGame.Reset();
        // The list is ordered by each transform's z, as the indexing and range queries below show;
        // x differs only to tell the items apart.
        SortedComponentList<Transform> list = new SortedComponentList<Transform>(2);
        Transform[] items = new Transform[5];
        float[] zs = { 4, -3, 10, 0, 4 };
        for (int i = 0; i < zs.Length; i++) {
            items[i] = At("Item" + i, 100 - i, 0, zs[i]).transform;
            list.Add(items[i]);
        }
        // Indexing follows z order: z -3 is first and z 10 is at index 4.
        Assert.Same(items[1], list[0]);
        Assert.Same(items[2], list[4]);
        // The two at z 4 may come in either order.
        List<Transform> found = list.RangeQuery(0, 4);
        // Both bounds are inclusive, so 0 to 4 takes z 0 and both items at z 4.
        Assert.Equal(3, found.Count);
        Assert.Same(items[3], found[0]);
        Assert.Contains(items[0], found);
        Assert.Contains(items[4], found);
        // No item lies between 5 and 9.
        Assert.Empty(list.RangeQuery(5, 9));
        Assert.Equal(new[] { items[1] }, list.RangeQuery(-100, -1));

        // Removing an item twice leaves the list as it was after one removal.
        list.Remove(items[0]);
        list.Remove(items[0]);
        Assert.Equal(new[] { items[3], items[4] }, list.RangeQuery(0, 4));
        // An infinite upper bound takes everything from z 1 upward, in order.
        Assert.Equal(new[] { items[4], items[2] }, list.RangeQuery(1, float.PositiveInfinity));
    }

    [Fact]
    public void JumpMagnetsAreTheActiveOnesAheadNearestFirst()
    {
        TestGame.Reset();
        JumpMagnet far = At("Far", 30, 0, 0).AddComponent<JumpMagnet>();
        JumpMagnet behind = At("Behind", -5, 0, 0).AddComponent<JumpMagnet>();
        JumpMagnet near = At("Near", 12, 2, 3).AddComponent<JumpMagnet>();
        // Only magnets whose x lies beyond the given x are returned, sorted by x; near's different
        // y and z do not matter.
        Assert.Equal(new[] { near, far }, JumpMagnet.GetMagnets(0));
        Assert.Equal(new[] { behind, near, far }, JumpMagnet.GetMagnets(-10));
        // Deactivating a magnet drops it from the result.
        near.gameObject.SetActive(false);
        Assert.Equal(new[] { far }, JumpMagnet.GetMagnets(0));
        Assert.Empty(JumpMagnet.GetMagnets(31));
    }

    [Fact]
    public void RailsGiveTheNearestRailsPointAndSlopeUnderX()
    {
        TestGame.Reset();
        GameObject group = At("Rails", 0, 0, 0);
        // The group is inactive when its RailGroup is added, so GetRail finds nothing until the
        // group is activated.
        group.SetActive(false);
        At("Rail1", 0, 0, 0, group.transform).AddComponent<MyPath>().points = new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 5), new Vector3(20, 0, 5) };
        // Points are along the rail's own transform.
        At("Rail2", 0, 0, -6, group.transform).AddComponent<MyPath>().points = new[] { new Vector3(4, 0, 0), new Vector3(8, 0, -4) };
        // Rail2's points are shifted by its z of -6, so its rail runs from (4, 0, -6) to (8, 0,
        // -10).
        group.AddComponent<RailGroup>();
        Vector3 point;
        float slope;
        Assert.False(RailGroup.GetRail(new Vector3(5, 1, 0), out point, out slope));

        group.SetActive(true);
        Assert.True(RailGroup.GetRail(new Vector3(5, 1, 0), out point, out slope));
        // At x 5, Rail1's first segment from (0,0,0) to (10,0,5) gives z 2.5 and slope 5 / 10 =
        // 0.5; the point takes the rail's y, not the query's 1.
        Assert.Equal(new Vector3(5, 0, 2.5f), point);
        Assert.Equal(0.5f, slope);
        // At x 6, Rail2 gives z -8 and slope -4 / 4 = -1; query z -7 is 1 from it and 10 from
        // Rail1's z of 3, so the nearer rail wins.
        Assert.True(RailGroup.GetRail(new Vector3(6, 1, -7), out point, out slope));
        Assert.Equal(new Vector3(6, 0, -8), point);
        Assert.Equal(-1f, slope);
        // Only Rail1's flat second segment covers x 15, giving z 5 and slope 0; no rail reaches x
        // 21.
        Assert.True(RailGroup.GetRail(new Vector3(15, 0, 0), out point, out slope));
        Assert.Equal(new Vector3(15, 0, 5), point);
        Assert.Equal(0f, slope);
        Assert.False(RailGroup.GetRail(new Vector3(21, 0, 0), out point, out slope));
    }

    [Fact]
    public void GroundedPlayerIsPulledOntoTheRail()
    {
        TestGame.Start();
        Do("load Jurassic_01");
        // The course's rail runs from (90, 0, 0) to (110, 0, 2).
        Until(() => Player.transform.position.x > 105, 40);
        // At x 105, three quarters of the way along that rail, its z is 1.5; the test allows 1 to
        // 2.
        Assert.InRange(Player.transform.position.z, 1.0f, 2.0f);
    }

    [Fact]
    public void CameraFollowsThePlayerAndAZoneBlendsItsSettingsInAndOut()
    {
        TestGame.Start();
        // A 1024 by 768 screen is 4:3, which the camera reports as its aspect.
        Screen.SetResolution(1024, 768, true);
        Do("load Jurassic_01", "wait 5");
        CameraController cam = CameraController.instance;
        Assert.Equal(CameraController.Aspect.FourThree, cam.currentAspect);
        Vector3 p = Player.transform.position, c = cam.transform.position;
        // The camera keeps x at offsetX from the player, z at baseZ plus the player's z times
        // zFollowRatio, and y within the clamps; the last argument is the number of decimal places
        // compared.
        Assert.Equal(p.x + cam.offsetX, c.x, 3);
        Assert.Equal(cam.baseZ + p.z * cam.zFollowRatio, c.z, 3);
        Assert.InRange(c.y, cam.clampY, cam.clampYMax);

        // The course's zone (x 66 to 80) blends offsetY from 7.5 to 9, here over 3 s: the player
        // leaves it mid-blend, and the camera blends back from where it was.
        Find("Course/CameraZone").GetComponent<CameraZoneModifier>().blendRate = 3;
        Until(() => Player.transform.position.x > 67, 30);
        Do("wait 0.5");
        // Half a second into the zone with a 3 s blend, offsetY is only part of the way from 7.5
        // to 9.
        Assert.InRange(cam.offsetY, 7.6f, 8.9f);
        // The highest offsetY before the player passes x 86 shows the blend stopped between 8 and
        // 8.5 when the player left the zone, rather than reaching 9.
        float highest = 0;
        Until(() => {
            highest = Mathf.Max(highest, cam.offsetY);
            return Player.transform.position.x > 86;
        }, 10);
        Assert.InRange(highest, 8f, 8.5f);
        // 3.1 s later the camera is back at 7.5, within 0.03.
        Do("wait 3.1");
        Assert.InRange(cam.offsetY, 7.5f, 7.53f);

        // The shake moves the camera off its follow x within 0.1 s; 0.5 s later it is back on it.
        cam.Shake(0.5f, 1f);
        Do("wait 0.1");
        Assert.NotEqual(Player.transform.position.x + cam.offsetX, cam.transform.position.x, 3);
        Do("wait 0.5");
        Assert.Equal(Player.transform.position.x + cam.offsetX, cam.transform.position.x, 3);
    }

    [Fact]
    public void APatrolStartsAtItsPhaseAndASpawnedPickupWaitsAtItsStart()
    {
        TestGame.Reset();
        EnemyPatrol patrol = At("Patrol", 0, 0, 0).AddComponent<EnemyPatrol>();
        patrol.endPoint = At("End", 10, 0, 0).transform;
        patrol.phase = 0.5f;
        EngineHost.Step();
        EngineHost.Step();
        // Phase 0.5 places the patrol halfway to its end point at x 10, about x 5 after two
        // frames.
        Assert.InRange(patrol.transform.position.x, 5f, 5.2f);

        // Its random delay holds it at the start before it flies the arc.
        GameObject coin = At("Coin", 0, 0, 0);
        coin.AddComponent<BoxCollider>().isTrigger = true;
        // Spawn from (2,1,0) toward (8,1,0) puts the coin at its start straight away.
        coin.AddComponent<Pickup>().Spawn(new Vector3(2, 1, 0), new Vector3(8, 1, 0));
        Assert.Equal(new Vector3(2, 1, 0), coin.transform.position);
    }

    [Fact]
    public void FogZonesEndOnTheirValuesAndOneDisabledMidBlendLetsTheNextBlend()
    {
        TestGame.Reset();
        FogZone first = At("Fog1", 0, 0, 0).AddComponent<FogZone>();
        first.fogStartDistanceB = 30;
        first.gameObject.SendMessage("OnTriggerEnter", null);
        EngineHost.Step();
        // The first zone is entered, run for one frame so its blend has begun, and then disabled
        // mid-blend.
        first.gameObject.SetActive(false);

        FogZone next = At("Fog2", 0, 0, 0).AddComponent<FogZone>();
        // With blendTime 0 the second zone takes hold within the next steps.
        next.blendTime = 0;
        next.fogColor = Color.red;
        next.gameObject.SendMessage("OnTriggerEnter", null);
        EngineHost.Step();
        EngineHost.Step();
        // Only its colour was set, so 60, 100 and red are the second zone's values, and the first
        // zone's start distance of 30 does not remain.
        Assert.Equal(60f, RenderSettings.fogStartDistance);
        Assert.Equal(100f, RenderSettings.fogEndDistance);
        Assert.Equal(Color.red, RenderSettings.fogColor);
    }

    [Fact]
    public void LetterboxingKeepsSixteenByNineWithBandsAboveOrBeside()
    {
        TestGame.Reset();
        Screen.SetResolution(1024, 768, true);
        Camera narrow = At("Narrow", 0, 0, 0).AddComponent<Camera>();
        narrow.gameObject.AddComponent<Letterboxing>();
        EngineHost.Step();
        // At 1024 by 768, a 16:9 picture spans the full width and 1024 / (16 / 9) = 576 pixels of
        // height, 576 / 768 = 0.75, leaving 0.125 bands above and below, shown as 0.13.
        Assert.Equal("(x:0.00, y:0.13, width:1.00, height:0.75)", narrow.rect.ToString());

        Screen.SetResolution(2560, 1080, true);
        Camera wide = At("Wide", 0, 0, 0).AddComponent<Camera>();
        wide.gameObject.AddComponent<Letterboxing>();
        EngineHost.Step();
        // At 2560 by 1080, the picture is 1080 * 16 / 9 = 1920 pixels wide, 1920 / 2560 = 0.75,
        // centred with 0.125 on either side.
        Assert.Equal("(x:0.13, y:0.00, width:0.75, height:1.00)", wide.rect.ToString());
    }

    [Fact]
    public void GroundTaggedSlowIsRecognisedByItsTagHash()
    {
        TestGame.Start();
        Do("load Jurassic_01");
        // The course's "Slow" ground runs from x 20 to 26.
        Until(() => Player.transform.position.x > 23 && Player.IsGrounded(), 30);
        // A few more frames let the ground hit register.
        Do("wait 0.05");
        // The hash is compared to the fixed value the test expects for the Slow tag, and on that
        // ground the player moves at xVelocitySlow.
        Assert.Equal(2580001, Player.groundHitTagHash);
        Assert.Equal(Player.xVelocitySlow, Player.xVelocity);
    }
}
