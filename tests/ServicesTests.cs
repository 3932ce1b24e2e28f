/*
 * Drives the running game through TestGame commands and static game state to check three things:
 * Play Games sign-in and sign-out from the home-screen widget, and that a finished level posts its
 * HUD time as a leaderboard score and updates the CoinFinder achievement. It also checks that
 * IAP.LoadReceiptFile reads in-app purchases from a receipt file. The receipt bytes come from
 * small DER helpers: Der adds tag and length, Int makes minimal integers, and Attribute and
 * Purchase nest them into receipt attributes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

// Play Games sign-in, leaderboards and achievements, and the App Store receipt reader.
public class ServicesTests
{
    /// <summary>
    /// Ends with a slash so child names can be appended directly.
    /// </summary>
    const string WIDGET = "FrontEnd_System/HomeScreen/PlayGamesWidget/";

    static bool Active(string path)
    {
        // activeInHierarchy is false when any parent is inactive, so a hidden dialog hides all its
        // children.
        return Host.Commands.Find(path).activeInHierarchy;
    }

    [Fact]
    public void SignInFromWidgetAfterSilentSignInFailedThenSignOutFromDialog()
    {
        // Must be set before TestGame.Start. The finally block clears it so later tests start
        // without a player name.
        Environment.SetEnvironmentVariable("GAME_PLAYER_NAME", "Ada");
        try {
            TestGame.Start();
            // Startup sign-in has finished without signing in, so the widget should offer
            // SignInButton.
            Assert.True(Global.UserSignInComplete);
            Assert.False(Global.UserSignedIn);
            TestGame.Cmd("wait 0.5", "click " + WIDGET + "SignInButton");
            TestGame.WaitFor(() => Global.UserSignedIn);
            // Short wait after sign-in before reading the label.
            TestGame.Cmd("wait 0.1");
            Assert.Equal("Ada", Host.Commands.Find(WIDGET + "UserButton/Label").GetComponent<Text>().text);
            Assert.False(Active(WIDGET + "SignInButton"));

            TestGame.Cmd("click " + WIDGET + "UserButton", "wait 0.5", "click FrontEnd_System/PlayGamesDialog/Body/SignOut", "wait 0.5");
            Assert.False(Global.UserSignedIn);
            Assert.False(Active("FrontEnd_System/PlayGamesDialog"));
            Assert.True(Active(WIDGET + "SignInButton"));
            Assert.False(Active(WIDGET + "UserButton"));
        }
        finally {
            Environment.SetEnvironmentVariable("GAME_PLAYER_NAME", null);
        }
    }

    [Fact]
    public void FinishedLevelWhileSignedInReportsTimeAndAchievements()
    {
        TestGame.Start();
        Global.SignIn();
        GameData.AddCoinsByAd(2500);
        TestGame.Cmd("load Jurassic_01", "wait 6");
        GameManager.instance.LevelEnd();
        TestGame.Cmd("wait 4");

        // The timer is in seconds and is rounded to milliseconds: 12.3456 s becomes 12346.
        long ms = (long)Math.Round(HudManager.instance.GetTimer() * 1000.0);
        Assert.True(ms > 0);
        LeaderboardScore[] scores = null;
        // The assertions need the callback to have run before GetScores returns.
        Leaderboards.GetScores(0, false, GKLeaderboardTimeScope.AllTime, 0, 10, s => scores = s);
        Assert.Single(scores);
        Assert.Equal("Player", scores[0].player.displayName);
        Assert.Equal(ms, scores[0].value);
        Transform world = HudManager.instance.transform.Find("LeaderBoard/Panel/World_01");
        Assert.Equal("Player", world.Find("Name").GetComponent<Text>().text);
        // Shown in seconds with two decimals: 12346 ms becomes "12.35".
        Assert.Equal((ms * 0.001).ToString("F2"), world.Find("Time").GetComponent<Text>().text);
        Assert.False(Active("Game/Canvas/Hud/LeaderBoard/Panel/Notification"));
        Assert.False(Active("Game/Canvas/Hud/LeaderBoard/GPGSignInButton"));

        IAchievement[] achievements = null;
        Social.LoadAchievements(a => achievements = a);
        // CoinFinder: 25000 coins earned (nothing was spent or bought here).
        Assert.Equal(GameData.GetTotalCoinCount() / 250.0, achievements.Single(a => a.id == "CoinFinder").percentCompleted, 2);
    }

    static byte[] Der(int tag, params byte[][] parts)
    {
        byte[] content = parts.SelectMany(p => p).ToArray();
        int n = content.Length;
        // Uses a single length byte below 128, 0x81 plus one byte up to 255, and otherwise 0x82
        // plus two big-endian bytes: 300 becomes 82 01 2C.
        byte[] length = n < 0x80 ? new[] { (byte)n } : n < 0x100 ? new[] { (byte)0x81, (byte)n } : new[] { (byte)0x82, (byte)(n >> 8), (byte)n };
        return new[] { (byte)tag }.Concat(length).Concat(content).ToArray();
    }

    static byte[] Int(int value)
    {
        // Reverse makes the bytes big-endian on a little-endian machine.
        byte[] b = BitConverter.GetBytes(value).Reverse().ToArray();
        int i = 0;
        // Drops leading zero bytes unless the next byte's top bit is set, so the value stays
        // positive. 1701 gives 06 A5, while 128 keeps 00 80.
        while (i < 3 && b[i] == 0 && b[i + 1] < 0x80) {
            ++i;
        }
        return Der(0x02, b.Skip(i).ToArray());
    }

    static byte[] Attribute(int type, byte[] value)
    {
        // Each attribute is a SEQUENCE of type, version 1 and an OCTET STRING value.
        return Der(0x30, Int(type), Int(1), Der(0x04, value));
    }

    static byte[] Purchase(string productId, int quantity)
    {
        // Types 1701, 1702 and 1705 hold quantity, product id as a UTF8String (tag 0x0C), and a
        // fixed string.
        return Der(0x31, Attribute(1701, Int(quantity)), Attribute(1702, Der(0x0C, Encoding.UTF8.GetBytes(productId))), Attribute(1705, Der(0x0C, Encoding.UTF8.GetBytes("1000000012345678"))));
    }

    [Fact]
    public void LoadReceiptFileReadsInAppPurchasesOrGivesNull()
    {
        TestGame.Reset();
        byte[] oidSignedData = { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x02 };
        byte[] oidData = { 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 };
        // The 300-byte attribute 5 exercises the two-byte length form.
        byte[] payload = Der(0x31, Attribute(2, Der(0x0C, Encoding.UTF8.GetBytes("com.example.runner"))), Attribute(5, new byte[300]),
            Attribute(17, Purchase("coinpack_b", 3)), Attribute(17, Purchase("season_2", 1)));
        // SignedData with version 1, empty digest and signer sets, and the payload as an OCTET
        // STRING under an explicit [0] tag.
        byte[] receipt = Der(0x30, oidSignedData, Der(0xA0, Der(0x30, Int(1), Der(0x31), Der(0x30, oidData, Der(0xA0, Der(0x04, payload))), Der(0x31))));
        Directory.CreateDirectory(TestGame.DataDir);
        string path = Path.Combine(TestGame.DataDir, "receipt");
        File.WriteAllBytes(path, receipt);

        IAP.AppReceipt appReceipt = IAP.LoadReceiptFile(path);
        Assert.Equal(new[] { "coinpack_b", "season_2" }, appReceipt.in_app.Select(p => p.product_id));
        Assert.Equal(new[] { 3, 1 }, appReceipt.in_app.Select(p => p.quantity));

        // A missing file and bytes that are not DER both give null instead of an exception.
        Assert.Null(IAP.LoadReceiptFile(Path.Combine(TestGame.DataDir, "missing")));
        File.WriteAllBytes(path, Encoding.ASCII.GetBytes("not a receipt"));
        Assert.Null(IAP.LoadReceiptFile(path));
    }
}
