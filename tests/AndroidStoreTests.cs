using System;
using System.Collections.Generic;
using System.IO;
using AndroidDevice;
using EveryplayMiniJSON;
using UnityEngine;
using Xunit;

// The game's billing, licence check and save folder on the Android device's stand-ins.
public class AndroidStoreTests : IDisposable
{
    class StoreMessages : MonoBehaviour
    {
        public readonly List<string> results = new List<string>(), purchases = new List<string>();
        void OnActivityResult(string json) { results.Add(json); }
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
        int count = transactions.Count;
        Global.RequestProductPayment(productId);
        TestGame.WaitFor(() => transactions.Count > count, 10);
        return transactions[count];
    }

    [Fact]
    public void Billing_starts_through_IAB_Init_and_restores_no_purchase()
    {
        TestGame.Reset();
        StartGlobal();
        Assert.Contains("isBillingSupported: True", Log);
        Assert.Empty(messages.purchases);
    }

    [Fact]
    public void Store_products_reach_the_game_with_prices_through_ProductInfo()
    {
        TestGame.Reset();
        StartGlobal();
        Dictionary<string, StoreProduct> products = null;
        Global.GetStoreProducts(new[] { "coinpack_a", "Season_2", "coinpack_z" }, p => products = p);
        TestGame.WaitFor(() => products != null, 10);
        Assert.Equal(new[] { "coinpack_a", "season_2" }, products.Keys);
        Assert.Equal("$0.99", products["coinpack_a"].price);
        Assert.Equal("Season 2", products["season_2"].localizedTitle);
    }

    [Fact]
    public void Coin_pack_purchase_comes_back_unpaid_as_canceled()
    {
        TestGame.Reset();
        StartGlobal();
        int coins = GameData.GetTotalCoinCount();
        Assert.Equal("coinpack_a Canceled", Buy("coinpack_a"));
        Assert.Equal(coins, GameData.GetTotalCoinCount());
    }

    [Fact]
    public void Purchases_the_store_holds_fail_the_signature_check()
    {
        TestGame.Reset();
        BillingService.SetPurchased("coinpack_c");
        StartGlobal();
        TestGame.WaitFor(() => Log.Contains("PurchaseInfo: INVALID"), 10);
        int coins = GameData.GetTotalCoinCount();
        Assert.Equal("coinpack_c Failed", Buy("coinpack_c"));
        Assert.Contains("Purchase Verification Failed!", Log);
        Assert.Empty(messages.purchases);
        Assert.Equal(coins, GameData.GetTotalCoinCount());
    }

    [Fact]
    public void What_IAB_writes_is_read_back_right_by_the_billing_service()
    {
        TestGame.Reset();
        BillingService.SetPurchased("coinpack_b");
        StartGlobal();
        Buy("coinpack_b");
        Dictionary<string, object> result = (Dictionary<string, object>)Json.Deserialize(messages.results[0]);
        Dictionary<string, object> data = (Dictionary<string, object>)result["data"];
        Dictionary<string, object> purchase = (Dictionary<string, object>)Json.Deserialize((string)data["INAPP_PURCHASE_DATA"]);
        Assert.Equal(1337L, result["request"]);
        Assert.Equal("coinpack_b", purchase["productId"]);
        Assert.True(IAB.CheckProductPayment((string)purchase["developerPayload"]));

        IAB.ConsumePurchase((string)purchase["purchaseToken"]);
        TestGame.WaitFor(() => { lock (BillingService.owned) return BillingService.owned.Count == 0; }, 10);
        Assert.Equal("coinpack_b Canceled", Buy("coinpack_b"));
    }

    [Fact]
    public void Licence_check_at_start_is_refused_and_its_connection_unbound()
    {
        TestGame.Reset();
        StartGlobal();
        List<AndroidJavaProxy> connections = UnityPlayer.currentActivity.connections;
        TestGame.WaitFor(() => Log.Contains("### verifyLicense\nresponseCode:1\n"), 10);
        // Only billing's connection is left.
        TestGame.WaitFor(() => { lock (connections) return connections.Count == 1; }, 10);
    }

    [Fact]
    public void Save_game_is_written_under_the_activity_files_folder_and_read_back()
    {
        TestGame.Reset();
        int coins = GameData.GetTotalCoinCount();
        GameData.AddCoinsByAd(250);
        Assert.True(File.Exists(Path.Combine(TestGame.DataDir, "files", "savegame.dat")));
        typeof(GameData).TypeInitializer.Invoke(null, null);
        Assert.Equal(coins + 250, GameData.GetTotalCoinCount());
    }
}
