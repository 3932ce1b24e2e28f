/*
 * Checks the game's store code end to end by reading what it writes to the console and what Global
 * reports through its transaction event. The constructor swaps Console.Out for a StringWriter, and
 * Dispose restores it and unhooks the handler, so each test starts from a fresh capture and leaves
 * nothing attached to the static event. Every test first resets the game, then starts Global,
 * which blocks until the purchases query logs a zero response code. Only after that are products,
 * purchases or the licence result checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AndroidDevice;
using UnityEngine;
using Xunit;

// The game's billing, licence check and save folder on the Android device's stand-ins.
public class AndroidStoreTests : IDisposable
{
    /// <summary>
    /// Added to the Global object so the tests can see PurchaseInfo messages sent to it; each
    /// message's JSON argument is kept in arrival order.
    /// </summary>
    class StoreMessages : MonoBehaviour
    {
        public readonly List<string> purchases = new List<string>();
        void PurchaseInfo(string json) { purchases.Add(json); }
    }

    readonly TextWriter console = Console.Out;
    readonly StringWriter log = new StringWriter();
    readonly List<string> transactions = new List<string>();
    StoreMessages messages;

    public AndroidStoreTests()
    {
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Global.TransactionUpdateEvent -= OnTransaction;
        Console.SetOut(console);
    }

    void OnTransaction(string productId, Global.SKPaymentTransactionState state)
    {
        transactions.Add(productId + " " + state);
    }

    string Log
    {
        // After the constructor Console.Out is the StringWriter, so this locks the writer itself
        // while its text is copied for a WaitFor poll.
        get { lock (Console.Out) return log.ToString(); }
    }

    // Global made as the host makes it; its Awake starts billing (IAB.Init), which restores purchases once connected.
    void StartGlobal()
    {
        Global.TransactionUpdateEvent += OnTransaction;
        GameObject global = new GameObject("Global");
        global.AddComponent<Global>();
        messages = global.AddComponent<StoreMessages>();
        TestGame.WaitFor(() => Log.Contains("PURCHASES QUERY responseCode: 0"), 10);
    }

    string Buy(string productId)
    {
        // Counting before the request makes the returned entry the first one reported after it;
        // with 2 already logged, it waits for a third and returns transactions[2].
        int count = transactions.Count;
        Global.RequestProductPayment(productId);
        TestGame.WaitFor(() => transactions.Count > count, 10);
        return transactions[count];
    }

    [Fact]
    public void StoreProductsReachTheGameByTheirLowerCaseIdsThroughProductInfo()
    {
        TestGame.Reset();
        StartGlobal();
        Dictionary<string, StoreProduct> products = null;
        Global.GetStoreProducts(new[] { "coinpack_a", "Season_2", "coinpack_z" }, p => products = p);
        TestGame.WaitFor(() => products != null, 10);
        // Only ids the store knows come back, lower-cased: Season_2 arrives as season_2, and
        // coinpack_z is absent.
        Assert.Equal(new[] { "coinpack_a", "season_2" }, products.Keys);
    }

    [Fact]
    public void PurchasesTheStoreHoldsFailTheSignatureCheck()
    {
        TestGame.Reset();
        // coinpack_c is held by the store before billing connects, so the restore at start logs it
        // as INVALID, awaited below.
        BillingService.SetPurchased("coinpack_c");
        StartGlobal();
        TestGame.WaitFor(() => Log.Contains("PurchaseInfo: INVALID"), 10);
        int coins = GameData.GetTotalCoinCount();
        // Buying it again reports Failed, sends no PurchaseInfo and leaves the coin total as it
        // was before the purchase.
        Assert.Equal("coinpack_c Failed", Buy("coinpack_c"));
        Assert.Contains("Purchase Verification Failed!", Log);
        Assert.Empty(messages.purchases);
        Assert.Equal(coins, GameData.GetTotalCoinCount());
    }

    [Fact]
    public void LicenceCheckAtStartIsRefusedAndItsConnectionUnbound()
    {
        TestGame.Reset();
        StartGlobal();
        // The same list is polled in the wait below and is locked while it is counted.
        List<AndroidJavaProxy> connections = UnityPlayer.currentActivity.connections;
        TestGame.WaitFor(() => Log.Contains("### verifyLicense\nresponseCode:1\n"), 10);
        // Only billing's connection is left.
        TestGame.WaitFor(() => { lock (connections) return connections.Count == 1; }, 10);
    }
}
