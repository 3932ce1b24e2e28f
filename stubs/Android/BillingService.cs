// Stand-in for the store's in-app billing service on the device (Binder interface IInAppBillingService, version 3):
// a catalogue of the game's products; it owns nothing and a buy comes back unpaid, unless a test's own call set that
// purchase as made. It has no signing key, so what it returns carries no signature.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AndroidDevice
{
    public static class BillingService
    {
        internal const string ACTION = "com.android.vending.billing.InAppBillingService.BIND";
        const string DESCRIPTOR = "com.android.vending.billing.IInAppBillingService";
        const int OK = 0, USER_CANCELED = 1, BILLING_UNAVAILABLE = 3, ITEM_UNAVAILABLE = 4, DEVELOPER_ERROR = 5, ITEM_NOT_OWNED = 8;
        const int RESULT_OK = -1, RESULT_CANCELED = 0;

        // productId, title, description, price
        static readonly string[][] catalogue = {
            new[] { "coin_doubler", "Coin Doubler", "Doubles the coins you collect", "$1.99" },
            new[] { "coinpack_a", "Starter Coin Pack", "50,000 coins", "$0.99" },
            new[] { "coinpack_b", "Booster Coin Pack", "150,000 coins", "$1.99" },
            new[] { "coinpack_c", "Survivor Coin Pack", "250,000 coins", "$2.99" },
            new[] { "coinpack_e", "Huge Coin Pack", "500,000 coins", "$4.99" },
            new[] { "coinpack_f", "Mega Coin Pack", "1,000,000 coins", "$7.99" },
            new[] { "season_2", "Season 2", "Unlocks season 2", "$0.99" },
            new[] { "season_3", "Season 3", "Unlocks season 3", "$0.99" },
            new[] { "season_4", "Season 4", "Unlocks season 4", "$0.99" },
            new[] { "season_5", "Season 5", "Unlocks season 5", "$0.99" },
            new[] { "season_all", "All Seasons", "Unlocks every season", "$2.99" },
        };

        internal class Purchase
        {
            public string orderId, packageName, productId;
            public long purchaseTime;
            public int purchaseState;
            public string developerPayload, purchaseToken;
        }

        // The purchases made, by product id.
        internal static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();

        // A test's own call: the player has bought productId, so the store lists it and a buy of it comes back paid.
        internal static void SetPurchased(string productId)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (owned) {
                owned[productId] = new Purchase {
                    orderId = "GPA." + token.Substring(0, 16), packageName = Activity.PACKAGE, productId = productId,
                    purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), developerPayload = "", purchaseToken = token
                };
            }
        }

        static int Check(int apiVersion, string packageName, string type)
        {
            if (apiVersion < 3 || type != "inapp") return BILLING_UNAVAILABLE;
            return packageName == Activity.PACKAGE ? OK : DEVELOPER_ERROR;
        }

        static int GetSkuDetails(JavaBundle skus, JavaBundle answer)
        {
            JavaList ids = skus != null ? skus.getStringArrayList("ITEM_ID_LIST") : null;
            if (ids == null) return DEVELOPER_ERROR;
            JavaList details = new JavaList();
            foreach (object id in ids) {
                string[] product = Array.Find(catalogue, p => p[0] == (string)id);
                if (product == null) continue;
                // Each entry here holds only productId, type, price, title and description,
                // whereas the real service also sends price_amount_micros and price_currency_code.
                details.add(JsonConvert.SerializeObject(new {
                    productId = product[0], type = "inapp", price = product[3], title = product[1], description = product[2]
                }));
            }
            answer.putStringArrayList("DETAILS_LIST", details);
            return OK;
        }

        static int GetBuyIntent(string sku, string developerPayload, JavaBundle answer)
        {
            if (Array.Find(catalogue, p => p[0] == sku) == null) return ITEM_UNAVAILABLE;
            answer.putParcelable("BUY_INTENT", new PendingIntent(data => Buy(sku, developerPayload, data)));
            return OK;
        }

        // The buy screen: the player pays only for what a test set as made; otherwise they back out.
        static int Buy(string sku, string developerPayload, Intent data)
        {
            Purchase purchase;
            lock (owned) {
                if (owned.TryGetValue(sku, out purchase)) purchase.developerPayload = developerPayload;
            }
            if (purchase == null) {
                data.extras.putInt("RESPONSE_CODE", USER_CANCELED);
                return RESULT_CANCELED;
            }
            data.extras.putInt("RESPONSE_CODE", OK);
            data.extras.putString("INAPP_PURCHASE_DATA", JsonConvert.SerializeObject(purchase));
            data.extras.putString("INAPP_DATA_SIGNATURE", "");
            return RESULT_OK;
        }

        // Every purchase fits in one page, so the answer has no continuation token.
        static void GetPurchases(JavaBundle answer)
        {
            JavaList data = new JavaList(), signatures = new JavaList();
            lock (owned) {
                foreach (Purchase purchase in owned.Values) {
                    data.add(JsonConvert.SerializeObject(purchase));
                    signatures.add("");
                }
            }
            // The real service also returns INAPP_PURCHASE_ITEM_LIST with the owned product ids,
            // but this stub's answer leaves it out.
            answer.putStringArrayList("INAPP_PURCHASE_DATA_LIST", data);
            answer.putStringArrayList("INAPP_DATA_SIGNATURE_LIST", signatures);
        }

        static int Consume(string purchaseToken)
        {
            lock (owned) {
                foreach (Purchase purchase in owned.Values) {
                    if (purchase.purchaseToken != purchaseToken) continue;
                    owned.Remove(purchase.productId);
                    return OK;
                }
            }
            return ITEM_NOT_OWNED;
        }

        // The service's binder: reads each transaction's arguments in the order the interface writes them.
        internal class Stub : JavaBinder
        {
            protected override bool onTransact(int code, JavaParcel data, JavaParcel reply, int flags)
            {
                if (code < 1 || code > 5) return false;
                data.enforceInterface(DESCRIPTOR);
                int apiVersion = data.readInt();
                string packageName = data.readString();
                JavaBundle answer = new JavaBundle();
                int response;
                switch (code) {
                case 1: // isBillingSupported(apiVersion, packageName, type)
                    response = Check(apiVersion, packageName, data.readString());
                    reply.writeNoException();
                    reply.writeInt(response);
                    return true;
                case 2: // getSkuDetails(apiVersion, packageName, type, skusBundle)
                    response = Check(apiVersion, packageName, data.readString());
                    JavaBundle skus = null;
                    if (data.readInt() != 0) {
                        skus = new JavaBundle();
                        skus.readFromParcel(data);
                    }
                    if (response == OK) response = GetSkuDetails(skus, answer);
                    break;
                case 3: // getBuyIntent(apiVersion, packageName, sku, type, developerPayload)
                    string sku = data.readString();
                    response = Check(apiVersion, packageName, data.readString());
                    string developerPayload = data.readString();
                    if (response == OK) response = GetBuyIntent(sku, developerPayload, answer);
                    break;
                case 4: // getPurchases(apiVersion, packageName, type, continuationToken)
                    response = Check(apiVersion, packageName, data.readString());
                    data.readString();
                    if (response == OK) GetPurchases(answer);
                    break;
                default: // consumePurchase(apiVersion, packageName, purchaseToken)
                    response = Check(apiVersion, packageName, "inapp");
                    string purchaseToken = data.readString();
                    if (response == OK) response = Consume(purchaseToken);
                    reply.writeNoException();
                    reply.writeInt(response);
                    return true;
                }
                answer.putInt("RESPONSE_CODE", response);
                reply.writeNoException();
                reply.writeInt(1);
                answer.writeToParcel(reply, 0);
                return true;
            }
        }
    }
}
