/*
 * Drives the whole game through the test host: it starts the game with TestGame.Start or
 * Host.Boot.Start, steers it with TestGame.Cmd scripts of wait, click, show, send, key and load
 * commands, and then checks the text those scripts return. Each test also reads static game state
 * directly, such as Global, GameData, BoostController and QualitySettings, so it relies on that
 * state having been set by the start or reset just before. Logged captures console output around a
 * run so that lines the game logs can be matched afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game as the host runs it: the start, saved progress, helmets and boosts, quality, the host's
// refusals, sharing and the read-outs.
public class GameHostTests
{
    // The game's log lines (Debug.Log goes to the console) while run runs.
    static string Logged(Action<StringWriter> run)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // Console output goes to a synchronized writer because some lines, such as the purchase
        // query, are written from a worker thread while run is going. The same writer is passed to
        // run so it can poll what has been written so far.
        Console.SetOut(TextWriter.Synchronized(log));
        try {
            run(log);
        } finally {
            // Restored in finally so that an assertion failing inside run does not leave later
            // tests writing into this log.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    static Transform Find(string root, string path)
    {
        // Joins the root and the relative path with a slash, so Find("ThemeMap", "FillLight")
        // looks up ThemeMap/FillLight.
        return Host.Commands.Find(root + "/" + path).transform;
    }

    [Fact]
    public void StartBindsServicesAndOpensTheFrontEnd()
    {
        // Filled inside the logged run, so the screen state can be checked after the log has been
        // closed.
        string home = null;
        string log = Logged(output => {
            TestGame.Start();
            home = TestGame.Cmd("wait 1", "show FrontEnd_System/HomeScreen");
            // The purchases are restored on a worker thread once billing is bound.
            TestGame.WaitFor(() => output.ToString().Contains("PURCHASES QUERY"));
        });

        // Both lines come from binding billing at start; the test requires the restored purchase
        // query to report response code 0.
        Assert.Contains("isBillingSupported: True", log);
        Assert.Contains("PURCHASES QUERY responseCode: 0", log);
        // Silent sign-in tried and refused; the interactive one waits until a dialog is allowed.
        Assert.True(Global.UserSignInComplete && Global.SignInPending);
        Assert.False(Global.UserSignedIn);
        Assert.True(Global.everyplayEnabled);
        // The QualityManager singleton must be the component on the Global object, not a separate
        // instance.
        Assert.Same(QualityManager.instance, Global.instance.GetComponent<QualityManager>());
        Assert.Equal("Frontend", Application.loadedLevelName);
        Assert.Contains("HomeScreen: active", home);
    }

    [Fact]
    public void ProgressAndSettingsSavedAreLoadedOnTheNextStart()
    {
        // Reset comes first, so the coin total seen after the restart comes only from the 1234
        // added here.
        TestGame.Reset();
        GameData.AddPresentCoins(1234, false);
        Assert.True(Persist.SaveGame());
        GameSettings.SetFlag(GameSettings.Flag.SoundDisabled, true);
        Persist.SaveSettings();

        // The next start: nothing kept in memory, both read back from the files.
        typeof(GameData).TypeInitializer.Invoke(null, null);
        // Invoking the type initializers runs the static field setup again, so anything the boot
        // shows must have been read back from the saved files.
        typeof(GameSettings).TypeInitializer.Invoke(null, null);
        // Boot loads the game file and the settings file written above.
        Host.Boot.Start();

        string shown = TestGame.Cmd("wait 1", "click FrontEnd_System/HomeScreen/Button_Play", "wait 1",
                                    "show FrontEnd_System/ThemeUI/TopBar/CoinTotal");
        // The total is matched as quoted N0 text, so under a culture with grouping 1234 appears as
        // "1,234".
        Assert.Contains("\"" + 1234.ToString("N0") + "\"", shown);
        // The saved SoundDisabled flag leaves the audio listener at volume 0 once loaded.
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(Find("FrontEnd_System", "SettingsScreen/MainPage/Button_SoundOff").gameObject.activeSelf);
    }

    [Fact]
    public void BoostHelmetAndSkinAreWornAndTheHelmetDoublesBoosts()
    {
        TestGame.Reset();
        GameData.SetHelmetOwned(5);
        GameData.SetCurrentHelmet(5);
        GameData.SetSkinOwned(24);
        GameData.SetCurrentSkin(24);
        // Every gem collected: a boost gets the second season's bonus second.
        object current = typeof(GameData).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        byte[] gems = (byte[])current.GetType().GetField("gems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(current);
        for (int i = 0; i < gems.Length; i++) {
            // 0xFF sets all eight bits of each byte, so every gem flag is on.
            gems[i] = 0xFF;
        }
        Host.Boot.Start();
        TestGame.Cmd("load Jurassic_01", "wait 1");

        Transform dodo = Find("Player", "Mesh_Root/RotationOffset/PL_Dodo");
        Assert.Equal("PL_DoDo_Helmets/PL_Helmet_Booster", dodo.Find("PL_Dodo_Neck/PL_Dodo_Head/Helmet_ref").GetComponent<MeshFilter>().mesh.name);
        Assert.Equal("PlayerSkins/PL_SK_Knight", dodo.GetComponent<MeshRenderer>().sharedMaterial.name);
        // The run starts with six boost points.
        Assert.Equal(6, BoostController.boostPoints);

        // LeftShift, pressed four seconds in, starts a boost and spends one point.
        TestGame.Cmd("wait 4", "key LeftShift");
        Assert.True(BoostController.instance.boostActive);
        Assert.Equal(5, BoostController.boostPoints);
        // The boost is still on after 4.4 s and off by 4.6 s, so it lasts between those two.
        TestGame.Cmd("wait 4.4");
        Assert.True(BoostController.instance.boostActive);
        TestGame.Cmd("wait 0.2");
        Assert.False(BoostController.instance.boostActive);
    }

    [Fact]
    public void SlowFramesLowerQualityHidePropsAndLightsFadeWithTheScreen()
    {
        TestGame.Start();
        TestGame.Cmd("wait 2", "click FrontEnd_System/HomeScreen/Button_Play", "wait 2");
        Light key = Find("ThemeMap", "DirectionalLightKey").GetComponent<Light>();
        Light fill = Find("ThemeMap", "FillLight").GetComponent<Light>();
        Assert.Contains("HighQualityProps: active", TestGame.Cmd("show ThemeMap/HighQualityProps"));

        // The device renders slowly, then fast.
        TestGame.Cmd("wait 8 16");
        // Eight seconds of slow frames drop quality to level 2, which hides the high-quality
        // props.
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Contains("HighQualityProps: inactive", TestGame.Cmd("show ThemeMap/HighQualityProps"));
        // Twelve more slow seconds reach level 0, which also caps the target frame rate at 30.
        TestGame.Cmd("wait 12 16");
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(30, Application.targetFrameRate);
        // Fast frames then raise quality one step to level 1 and restore the 60 target.
        TestGame.Cmd("wait 7 1000");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(60, Application.targetFrameRate);

        // A fade level of 0.5 leaves both theme lights at intensity 0.5.
        ScreenFader.instance.SetFadeLevel(0.5f);
        Assert.Equal(0.5f, key.intensity);
        Assert.Equal(0.5f, fill.intensity);
    }

    [Fact]
    public void TheHostPassesNoPurchaseOrSeasonCheck()
    {
        TestGame.Start();
        // Read before the two messages are sent, so any coins they added would show as a
        // difference.
        int coins = GameData.GetTotalCoinCount();
        string output = TestGame.Cmd("wait 1", "send Global PurchaseInfo {\"productId\":\"season_all\",\"purchaseToken\":\"x\"}",
                                     "send Global TransactionUpdate coinpack_a,1,x", "load IceAge_01", "wait 1");
        // Neither the season purchase nor the coin pack message reaches Global, and IceAge_01
        // refuses to load because its season is not available.
        Assert.Contains("Global: not sent", output);
        Assert.Contains("IceAge_01: its season is not available", output);
        Assert.Equal("Frontend", Application.loadedLevelName);
        Assert.False(GameData.GetThemeAvailable(4));
        Assert.Equal(coins, GameData.GetTotalCoinCount());
    }

    [Fact]
    public void ShareTheTimeAndTheRecordedVideo()
    {
        TestGame.Start();
        TestGame.Cmd("load Jurassic_01", "wait 8");
        // Eight seconds into the level the run is being recorded.
        Assert.True(Everyplay.IsRecording());

        // Ending the level and pressing share logs a plain-text share line whose time is the HUD
        // timer formatted to two decimals.
        string log = Logged(output => TestGame.Cmd("send Game/GameManager LevelEnd", "wait 3", "click Game/Canvas/Hud/Share/ShareButton"));
        Assert.Contains("Share (text/plain): ", log);
        Assert.Contains(string.Format("Try to beat my time of {0:F2} secs on \"Dino Dawn\".",
                                      HudManager.instance.GetTimer()), log);

        // The Everyplay button shares the recording with the level name attached and stops the
        // recording.
        log = Logged(output => TestGame.Cmd("click Game/Canvas/Hud/EveryplayButton"));
        Assert.Contains("Everyplay sharing a ", log);
        Assert.Contains("level_name=Dino Dawn", log);
        Assert.False(Everyplay.IsRecording());
    }

    [Fact]
    public void DeviceFpsAndVelocityReadOuts()
    {
        TestGame.Start();
        // At start the device read-out names the current quality.
        Assert.Contains("Quality: Good", TestGame.Cmd("wait 1", "show DeviceManager/Text"));

        TestGame.Cmd("load Jurassic_01", "wait 8");
        // In a level the device read-out is hidden, while the camera's FPS text shows 60 in green
        // and its VEL text shows the player's x velocity to two decimals.
        Assert.Contains("DeviceManager: inactive", TestGame.Cmd("show Game/Canvas/DeviceManager"));
        TextMesh fps = Find("Camera", "FPS").GetComponent<TextMesh>();
        Assert.Equal("FPS 60.00", fps.text);
        Assert.Equal(Color.green, fps.color);
        float velocity = GameObject.Find("Player").GetComponent<Rigidbody>().velocity.x;
        Assert.True(velocity > 1);
        Assert.Equal("VEL " + velocity.ToString("F2"), Find("Camera", "VEL").GetComponent<TextMesh>().text);
    }
}
