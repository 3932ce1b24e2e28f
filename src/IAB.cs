/*
 * Connects a Unity game on Android to the device's in-app billing service through raw Binder
 * calls, and passes results back to Unity objects through UnitySendMessage. Init binds the
 * service; once it connects, it checks billing support and releases a waiter. The query workers
 * then run on thread-pool threads, each attached to the JVM and serialized by a lock on the shared
 * service connection. A purchase starts in RequestProductPayment, which stores a random payload
 * and the pending product, and ends in OnActivityResult, which checks the response and signature
 * and reports one outcome. CheckLicense is a separate one-shot bind to the licensing service.
 */
using UnityEngine;
using System;
using System.Threading;
using android.os;
using android.content;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

public static class IAB
{
    /// <summary>
    /// Hand-written Binder proxy. Each method writes the interface token and its arguments into a
    /// Parcel in a fixed order and sends it with the matching transaction code. It then rethrows
    /// any remote exception via readException and reads the reply. Both Parcels are recycled in
    /// finally, even when the call throws.
    /// </summary>
    private class InAppBillingService
    {
        private const string DESCRIPTOR = "com.android.vending.billing.IInAppBillingService";
        /// <summary>
        /// These codes must follow the remote interface's declaration order; a wrong code would
        /// invoke a different remote method with mismatched arguments.
        /// </summary>
        private const int TRANSACTION_isBillingSupported = 1;
        private const int TRANSACTION_getSkuDetails = 2;
        private const int TRANSACTION_getBuyIntent = 3;
        private const int TRANSACTION_getPurchases = 4;
        private const int TRANSACTION_consumePurchase = 5;
        /// <summary>
        /// Binder received from the service connection; transact with flags 0 is a synchronous call
        /// that blocks until the remote side replies.
        /// </summary>
        private IBinder mRemote;
        public InAppBillingService(IBinder remote)
        {
            mRemote = remote;
        }
        /// <summary>
        /// Returns the service's response code, where 0 (BILLING_RESPONSE_RESULT_OK) means the
        /// given type is supported at that API version.
        /// </summary>
        public int isBillingSupported(int apiVersion, string packageName, string type)
        {
            Parcel _data = Parcel.obtain();
            Parcel _reply = Parcel.obtain();
            try
            {
                _data.writeInterfaceToken(DESCRIPTOR);
                _data.writeInt(apiVersion);
                _data.writeString(packageName);
                _data.writeString(type);
                mRemote.transact(TRANSACTION_isBillingSupported, _data, _reply, 0);
                _reply.readException();
                return _reply.readInt();
            }
            finally
            {
                _reply.recycle();
                _data.recycle();
            }
        }
        public Bundle getSkuDetails(int apiVersion, string packageName, string type, Bundle skusBundle)
        {
            Parcel _data = Parcel.obtain();
            Parcel _reply = Parcel.obtain();
            try
            {
                _data.writeInterfaceToken(DESCRIPTOR);
                _data.writeInt(apiVersion);
                _data.writeString(packageName);
                _data.writeString(type);
                // A nullable Bundle is marshalled as a presence flag, 1 followed by its contents
                // or 0 alone, and the remote side reads it back in the same order.
                if ((skusBundle != null))
                {
                    _data.writeInt(1);
                    skusBundle.writeToParcel(_data, 0);
                }
                else
                {
                    _data.writeInt(0);
                }
                mRemote.transact(TRANSACTION_getSkuDetails, _data, _reply, 0);
                _reply.readException();
                // The reply uses the same flag convention, so 0 means the service sent no Bundle
                // and null is returned to the caller.
                if ((0 != _reply.readInt()))
                {
                    return Bundle.createFromParcel(_reply);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                _reply.recycle();
                _data.recycle();
            }
        }
        public Bundle getBuyIntent(int apiVersion, string packageName, string sku, string type, string developerPayload)
        {
            Parcel _data = Parcel.obtain();
            Parcel _reply = Parcel.obtain();
            try
            {
                _data.writeInterfaceToken(DESCRIPTOR);
                _data.writeInt(apiVersion);
                _data.writeString(packageName);
                _data.writeString(sku);
                _data.writeString(type);
                _data.writeString(developerPayload);
                mRemote.transact(TRANSACTION_getBuyIntent, _data, _reply, 0);
                _reply.readException();
                if ((0 != _reply.readInt()))
                {
                    return Bundle.createFromParcel(_reply);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                _reply.recycle();
                _data.recycle();
            }
        }
        public Bundle getPurchases(int apiVersion, string packageName, string type, string continuationToken)
        {
            Parcel _data = Parcel.obtain();
            Parcel _reply = Parcel.obtain();
            try
            {
                _data.writeInterfaceToken(DESCRIPTOR);
                _data.writeInt(apiVersion);
                _data.writeString(packageName);
                _data.writeString(type);
                // A null token asks for the first page; GetPurchasesWorker passes each later
                // reply's token to fetch the next page.
                _data.writeString(continuationToken);
                mRemote.transact(TRANSACTION_getPurchases, _data, _reply, 0);
                _reply.readException();
                if ((0 != _reply.readInt()))
                {
                    return Bundle.createFromParcel(_reply);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                _reply.recycle();
                _data.recycle();
            }
        }
        /// <summary>
        /// The returned response code is ignored by ConsumePurchaseWorker, so a failed consume is
        /// not reported.
        /// </summary>
        public int consumePurchase(int apiVersion, string packageName, string purchaseToken)
        {
            Parcel _data = Parcel.obtain();
            Parcel _reply = Parcel.obtain();
            try
            {
                _data.writeInterfaceToken(DESCRIPTOR);
                _data.writeInt(apiVersion);
                _data.writeString(packageName);
                _data.writeString(purchaseToken);
                mRemote.transact(TRANSACTION_consumePurchase, _data, _reply, 0);
                _reply.readException();
                return _reply.readInt();
            }
            finally
            {
                _reply.recycle();
                _data.recycle();
            }
        }
    }

    public const int BILLING_RESPONSE_RESULT_OK = 0; // Success
    public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1; // User pressed back or canceled a dialog
    public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3; // Billing API version is not supported for the type requested
    public const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4; // Requested product is not available for purchase
    public const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5; // Invalid arguments provided to the API. This error can also indicate that the application was not correctly signed or properly set up for In-app Billing in Google Play, or does not have the necessary permissions in its manifest
    public const int BILLING_RESPONSE_RESULT_ERROR = 6; // Fatal error during the API action
    public const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7; // Failure to purchase since item is already owned
    public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8; // Failure to consume since item is not owned

    /// <summary>
    /// Same value as the Android Context flag, so binding starts the service if it is not already
    /// running.
    /// </summary>
    private const int BIND_AUTO_CREATE = 1;
    /// <summary>
    /// Passed as apiVersion to every call except getBuyIntent, which passes the literal 3, the same
    /// value.
    /// </summary>
    private const int BILLING_API_VERSION = 3;

    private static AndroidJavaClass unityPlayer;
    private static AndroidJavaObject activity;
    private static string packageName;
    /// <summary>
    /// Also the lock object that serializes all billing calls across pool threads, so Init must set
    /// it before any worker or RequestProductPayment runs.
    /// </summary>
    private static ServiceConnection billingServiceConnection;
    /// <summary>
    /// Null until onConnected fires and again after a disconnect or Deinit; every caller checks it
    /// under the lock before use.
    /// </summary>
    private static InAppBillingService service;
    /// <summary>
    /// One-shot random payload from the latest RequestProductPayment, consumed and cleared by
    /// CheckProductPayment.
    /// </summary>
    internal static byte[] detail;
    /// <summary>
    /// Request code of the pending purchase, or 0 when none is pending, so OnActivityResult ignores
    /// unrelated or repeated results.
    /// </summary>
    private static int paymentRequestCode;
    private static string paymentRequestProduct;

    /// <summary>
    /// Calls the Java UnityPlayer.UnitySendMessage, which invokes the named method on the named
    /// GameObject with the string; it needs unityPlayer set by Init.
    /// </summary>
    internal static void UnitySendMessage(string gameObjectName, string methodName, string message)
    {
        unityPlayer.CallStatic("UnitySendMessage", new System.Object[] { gameObjectName, methodName, message });
    }

    public static void Init()
    {
        Debug.Log("Starting in-app billing setup.");

        // The waiter wraps a callback that queries owned purchases; it is released only after the
        // service connects.
        Action onInit = delegate { GetPurchases(); };
        var waiter = Global.CreateWaiter(onInit);

        unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        packageName = activity.Call<String>("getPackageName");

        billingServiceConnection = new ServiceConnection();
        // Clearing under the same lock lets a worker that already holds the lock finish with the
        // old proxy before it is dropped.
        billingServiceConnection.onDisconnected += () => { lock (billingServiceConnection) service = null; };
        billingServiceConnection.onConnected += (IBinder binder) =>
        {
            lock (billingServiceConnection)
            {
                service = new InAppBillingService(binder);
                // The result is only logged; setup continues and the waiter is released even when
                // billing is unsupported.
                int isBillingSupported = service.isBillingSupported(BILLING_API_VERSION, packageName, "inapp");
                bool isBillingSupportedBool = (isBillingSupported == BILLING_RESPONSE_RESULT_OK);
                Debug.Log("isBillingSupported: " + isBillingSupportedBool);

                // The waiter is handed back once the service is ready, and the local is cleared
                // afterwards.
                Global.ReleaseWaiter(waiter);
                waiter = null;
            }
        };

        // check if the service is available
        AndroidJavaObject serviceIntent = new AndroidJavaObject("android.content.Intent", "com.android.vending.billing.InAppBillingService.BIND");
        // Restricting the intent to the store package means only that app's service can match the
        // bind request.
        serviceIntent.Call<AndroidJavaObject>("setPackage", "com.android.vending");
        AndroidJavaObject pm = activity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject resolveInfo = null;
        // Any exception from the query is swallowed and leaves resolveInfo null, which sends
        // control to the unavailable branch.
        try { resolveInfo = pm.Call<AndroidJavaObject>("queryIntentServices", serviceIntent, 0); }
        catch (System.Exception) {}
        // queryIntentServices returns a Java List; an empty list means nothing on the device
        // handles this bind intent.
        if (resolveInfo != null && !resolveInfo.Call<bool>("isEmpty"))
        {
            Debug.Log("Billing service available. Binding...");
            bool result = activity.Call<bool>("bindService", serviceIntent, billingServiceConnection, BIND_AUTO_CREATE);
            Debug.Log("bindService result: " + result);
        }
        else
        {
            Debug.Log("Billing service unavailable on device.");
        }
    }

    /// <summary>
    /// Binds the licensing service, sends one checkLicense request with a fresh random nonce, and
    /// unbinds when the listener reports a result. It uses the packageName and activity set by
    /// Init.
    /// </summary>
    public static void CheckLicense()
    {
        ServiceConnection licensingServiceConnection = new ServiceConnection();
        LicensingService service = null;
        licensingServiceConnection.onDisconnected += () => { service = null; };
        licensingServiceConnection.onConnected += (IBinder binder) =>
        {
            service = new LicensingService(binder);
            long nonce = 0L;
            byte[] buffer = new byte[8];
            RandomNumberGenerator.Create().GetBytes(buffer);
            // Packs the 8 random bytes big-endian into a long; bytes 01 02 03 04 05 06 07 08 give
            // 0x0102030405060708. Each byte is unsigned, so no sign bits spill into higher bytes.
            for (int i = 0; i < 8; i++) nonce = ((nonce << 8) | buffer[i]);

            LicenseResultListener resultListener = new LicenseResultListener();
            // Runs once per check and releases the binding and the listener's token, so each
            // CheckLicense call holds its connection only until its answer arrives.
            resultListener.onVerifyLicense += () =>
            {
                licensingServiceConnection.Unbind(activity);
                resultListener.token.Dispose();
                resultListener = null;
            };

            service.checkLicense(nonce, packageName, resultListener);
        };

        licensingServiceConnection.Bind(activity, "com.android.vending.licensing.ILicensingService", "com.android.vending");
    }
    
    /// <summary>
    /// Unbinds and drops all shared state; after this Init must run again before any billing call.
    /// </summary>
    public static void Deinit()
    {
        if (billingServiceConnection == null) return; // Init wasn't called, nothing to release
        lock (billingServiceConnection)
        {
            Debug.Log("Unbinding from billing service.");
            activity.Call("unbindService", billingServiceConnection);
            unityPlayer = null;
            activity = null;
            billingServiceConnection = null;
            service = null;
        }
    }

    /// <summary>
    /// Runs on a pool thread and always sends exactly one ProductInfo message, so the receiver can
    /// wait for a reply to every request.
    /// </summary>
    internal static void ProductsRequestWorker(System.Object product_ids)
    {
        // Pool threads are not known to the JVM, so the thread is attached before JNI use; each
        // exit path detaches it again.
        AndroidJNI.AttachCurrentThread();
        lock (billingServiceConnection)
        {
            // Defaults to an empty array text, which is what the listener gets when the service is
            // missing, the response code is not OK, or the query throws.
            string response = "[]";
            if (service == null)
            {
                UnitySendMessage("Global", "ProductInfo", response);
                AndroidJNI.DetachCurrentThread();
                return;
            }

            try
            {
                Bundle skuDetails = new Bundle();
                skuDetails.putStringArrayList("ITEM_ID_LIST", (string[])product_ids);
                Bundle skuDetailsBundle = service.getSkuDetails(BILLING_API_VERSION, packageName, "inapp", skuDetails);
                int responseCode = skuDetailsBundle.getResponseCode();
                Debug.Log("PRODUCT QUERY responseCode: " + responseCode);
                if (responseCode == BILLING_RESPONSE_RESULT_OK)
                {
                    string[] details = skuDetailsBundle.getStringArrayList("DETAILS_LIST");
                    response = "[";
                    // Joins the raw detail strings with commas, without quoting them; ["a","b"]
                    // becomes "[a,b]" and an empty list stays "[]".
                    for (int i = 0; i < details.Length; i++) response += ((i==0) ? "" : ",") + details[i];
                    response += "]";
                }
            }
            catch (Exception ex) { Analytics.LogException(ex, false); }

            IAB.UnitySendMessage("Global", "ProductInfo", response);
        }
        AndroidJNI.DetachCurrentThread();
    }

    /// <summary>
    /// Lowercases every id before querying, so "Gold_Pack" is requested as "gold_pack". The call
    /// returns at once and the answer arrives later as a ProductInfo message.
    /// </summary>
    public static void ProductsRequest(string[] product_ids)
    {
        string[] lowerIds = new string[product_ids.Length];
        for (int i = 0; i < product_ids.Length; i++) lowerIds[i] = product_ids[i].ToLowerInvariant();
        ThreadPool.QueueUserWorkItem(ProductsRequestWorker, lowerIds);
    }

    /// <summary>
    /// Reports every owned in-app item whose signature verifies, one PurchaseInfo message per item,
    /// and reads all pages of the result.
    /// </summary>
    internal static void GetPurchasesWorker(System.Object state)
    {
        AndroidJNI.AttachCurrentThread();
        lock (billingServiceConnection)
        {
            if (service == null)
            {
                AndroidJNI.DetachCurrentThread();
                return;
            }

            try
            {
                string continuationToken = null;
                // Paging continues while the reply carries a non-empty continuation token; a null
                // or empty token ends the loop.
                do
                {
                    Bundle ownedItems = service.getPurchases(BILLING_API_VERSION, packageName, "inapp", continuationToken);
                    int response = ownedItems.getResponseCode();
                    Debug.Log("PURCHASES QUERY responseCode: " + response);
                    // A bad response code or missing lists stop paging, but items already sent
                    // from earlier pages stay delivered.
                    if (response != BILLING_RESPONSE_RESULT_OK) break;
                    if (!ownedItems.containsKey("INAPP_PURCHASE_DATA_LIST") || !ownedItems.containsKey("INAPP_DATA_SIGNATURE_LIST"))
                    {
                        Debug.Log("InAppBillingService.getPurchases BAD RESPONSE!");
                        break;
                    }

                    string[] purchaseDataList = ownedItems.getStringArrayList("INAPP_PURCHASE_DATA_LIST");
                    string[] signatureList = ownedItems.getStringArrayList("INAPP_DATA_SIGNATURE_LIST");
                    int count = purchaseDataList.Length;
                    for (int i = 0; i < count; ++i)
                     {
                         Debug.Log("PurchaseInfo SIG=\"" + signatureList[i] + "\" DATA=" + purchaseDataList[i]);
                         // Index i pairs each data entry with the signature at the same position,
                         // and only entries that verify are forwarded to Unity.
                         bool verify = AppKey.Verify(purchaseDataList[i], signatureList[i]);
                         Debug.Log("PurchaseInfo: " + ((verify) ? "VALID " : "INVALID "));
                         if (verify == true) UnitySendMessage("Global", "PurchaseInfo", purchaseDataList[i]);
                     }

                    continuationToken = ownedItems.getString("INAPP_CONTINUATION_TOKEN");
                }
                while (continuationToken != null && continuationToken.Length > 0);
            }
            catch (Exception ex) { Analytics.LogException(ex, false); }
        }
        AndroidJNI.DetachCurrentThread();
    }

    public static void GetPurchases()
    {
        // Queues the query and returns at once; results arrive as PurchaseInfo messages.
        ThreadPool.QueueUserWorkItem(GetPurchasesWorker);
    }

    /// <summary>
    /// Returns true only when the Base64 payload decodes to the same bytes as the stored detail.
    /// The detail is cleared after the payload decodes, so a second check of the same payload
    /// returns false.
    /// </summary>
    public static bool CheckProductPayment(string payload)
    {
        if (detail == null) return false;
        byte[] localDetail = detail;
        byte[] payloadBuffer = System.Convert.FromBase64String(payload);
        detail = null;
        if (payloadBuffer.Length != localDetail.Length) return false;
        // The lengths are already equal and the detail is 8 bytes, so checking 8 positions
        // compares the whole buffer.
        for (int i = 0; i < 8; i++) { if (payloadBuffer[i] != localDetail[i]) return false; }
        return true;
    }

    /// <summary>
    /// Asks the service for a buy intent and launches it; on any failure it sends
    /// "&lt;product&gt;,2" as a TransactionUpdate message, and on success the outcome arrives later
    /// through OnActivityResult.
    /// </summary>
    public static void RequestProductPayment(string productStr)
    {
        lock (billingServiceConnection)
        {
            if (service == null)
            {
                IAB.UnitySendMessage("Global", "TransactionUpdate", productStr + ",2");
                AndroidJNI.DetachCurrentThread();
                return;
            }

            try
            {
                // Prepare a detail to check in response
                detail = new byte[8];
                // Eight random bytes encode to a 12-character Base64 payload that the purchase
                // carries and that CheckProductPayment compares against.
                RandomNumberGenerator.Create().GetBytes(detail);
                string developerPayload = System.Convert.ToBase64String(detail);
                // Check if getting intent succeeded
                Bundle buyIntentBundle = service.getBuyIntent(3, packageName, productStr, "inapp", developerPayload);
                int responseCode = buyIntentBundle.getResponseCode();
                if (responseCode == BILLING_RESPONSE_RESULT_OK)
                {
                    // Fixed non-zero code that OnActivityResult matches against; the Transaction
                    // methods reset it to 0.
                    paymentRequestCode = 1337;
                    paymentRequestProduct = productStr;
                    Debug.Log("Launching buy intent for " + productStr + ". Request code: " + paymentRequestCode);
                    AndroidJavaObject pendingIntent = buyIntentBundle.getParcelable("BUY_INTENT");
                    // The bundle's BUY_INTENT entry is a PendingIntent; its IntentSender is what
                    // startIntentSenderForResult needs.
                    AndroidJavaObject intentSender = pendingIntent.Call<AndroidJavaObject>("getIntentSender");
                    // There is NO API to start in-app purchase activity, so lets transform intent sender into something that can start activity
                    activity.Call("startIntentSenderForResult", intentSender, paymentRequestCode, null, 0, 0, 0);
                    Debug.Log("### startIntentSenderForResult DONE ###");

                    // Returns without a TransactionUpdate message, because the result now comes
                    // back through OnActivityResult.
                    return;
                }
            }
            catch (Exception ex) { Analytics.LogException(ex, false); }

            // Reached when the response code is not OK or after a logged exception, such as a null
            // bundle.
            Debug.Log("Launching buy intent FAILED");
            IAB.UnitySendMessage("Global", "TransactionUpdate", productStr + ",2");
        }
    }

    /// <summary>
    /// Each Transaction method reports one outcome for the pending product and then clears the
    /// pending state, so later results with the old code are ignored.
    /// </summary>
    static void TransactionCanceled()
    {
        Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Canceled);
        Analytics.IAPEvent("Canceled", paymentRequestProduct);
        paymentRequestCode = 0;
        paymentRequestProduct = null;
    }

    static void TransactionFail()
    {
        Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Failed);
        Analytics.IAPEvent("Failed", paymentRequestProduct);
        paymentRequestCode = 0;
        paymentRequestProduct = null;
    }

    /// <summary>
    /// Reported to the game as Failed, but logged under its own analytics label so signature
    /// failures stay separate from other failures.
    /// </summary>
    static void TransactionInvalid()
    {
        Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Failed);
        Analytics.IAPEvent("Purchased_Invalid", paymentRequestProduct);
        paymentRequestCode = 0;
        paymentRequestProduct = null;
    }

    static void TransactionComplete()
    {
        Global.SendTransactionUpdateEvent(paymentRequestProduct, Global.SKPaymentTransactionState.Purchased);
        Analytics.IAPEvent("Purchased", paymentRequestProduct);
        paymentRequestCode = 0;
        paymentRequestProduct = null;
    }

    /// <summary>
    /// Handles the activity result forwarded as JSON with "request", "result" and an optional
    /// "data" object, and reports one outcome for the pending purchase.
    /// </summary>
    public static void OnActivityResult(string jsonObject)
    {
        Debug.Log("*** OnActivityResult: " + jsonObject);
        Dictionary<string, object> activityResult = EveryplayMiniJSON.Json.Deserialize(jsonObject) as Dictionary<string, object>;
        int requestCode = System.Convert.ToInt32(activityResult["request"]);
        int resultCode = System.Convert.ToInt32(activityResult["result"]);
        // Results for other requests, and repeats after the pending state was reset to 0, end here
        // without any event.
        if (requestCode != paymentRequestCode) return;
        
        if (!activityResult.ContainsKey("data")) { TransactionFail(); return; }
        Dictionary<string, object> activityData = activityResult["data"] as Dictionary<string, object>;
        int response = -1;
        // A missing RESPONSE_CODE leaves -1, which fails the next two checks and counts as a
        // failure.
        if (activityData.ContainsKey("RESPONSE_CODE")) response = System.Convert.ToInt32(activityData["RESPONSE_CODE"]);
        
        if (response == BILLING_RESPONSE_RESULT_USER_CANCELED) { TransactionCanceled(); return; }
        if (response != BILLING_RESPONSE_RESULT_OK) { TransactionFail(); return; }

        if (!activityData.ContainsKey("INAPP_PURCHASE_DATA") || !activityData.ContainsKey("INAPP_DATA_SIGNATURE")) { TransactionFail(); return; }
        string purchaseData = activityData["INAPP_PURCHASE_DATA"] as string;
        string dataSignature = activityData["INAPP_DATA_SIGNATURE"] as string;
        // The signature must verify before the purchase is applied; a mismatch reports Failed
        // without calling PurchaseInfo.
        if (AppKey.Verify(purchaseData, dataSignature) == false)
        {
            Debug.Log("Purchase Verification Failed!");
            TransactionInvalid();
            return;
        }
        Debug.Log("Purchase Verification Success!");

        try
        {
            // If applying the purchase throws, the transaction is reported as invalid instead of
            // complete.
            Global.instance.PurchaseInfo(purchaseData);
            TransactionComplete();
        }
        catch (Exception ex) { TransactionInvalid(); Analytics.LogException(ex, false); }
    }

    /// <summary>
    /// Consumes one purchase by token on a pool thread, with the same attach, lock and null-service
    /// rules as the other workers.
    /// </summary>
    internal static void ConsumePurchaseWorker(System.Object state)
    {
        AndroidJNI.AttachCurrentThread();
        string purchaseToken = (string)state;
        lock (billingServiceConnection)
        {
            if (service == null)
            {
                AndroidJNI.DetachCurrentThread();
                return;
            }
            
            try { service.consumePurchase(BILLING_API_VERSION, packageName, purchaseToken); }
            catch (Exception ex) { Analytics.LogException(ex, false); }
        }
        AndroidJNI.DetachCurrentThread();
    }

    public static void ConsumePurchase(string purchaseToken)
    {
        // Returns at once and sends no reply message, so callers get no confirmation of the
        // consume.
        ThreadPool.QueueUserWorkItem(ConsumePurchaseWorker, purchaseToken);
    }
}
