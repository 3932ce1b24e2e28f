using UnityEngine;

using System;
using System.Runtime.InteropServices;

using System.Threading;
using System.Collections;
using System.Collections.Generic;
using EveryplayMiniJSON;

public class Global : MonoBehaviour {
    public static Global instance;

    public static bool everyplayEnabled = false;

    #region Singleton

    private const bool UnityAdsTestMode = false;
    private const string UnityAdsAppId = "YOUR_UNITY_ADS_APP_ID";

    private static bool _signInDialogAllowed = false;
    private static StoreProductHandler pendingProductRequestHandler;
    private static List<string> deferredTransactions;
    private static bool appReceiptRefreshEnabled;

    public static event Action<bool> SignedInEvent;
    public static event TransactionUpdateHandler TransactionUpdateEvent;

    public delegate void StoreProductHandler(Dictionary<string, StoreProduct> products);
    public delegate void TransactionUpdateHandler(string productIdentifier, SKPaymentTransactionState state);
    public delegate void OperationResultHandler(bool result);
    public delegate void AppReceiptHandler(IAP.AppReceipt appReceipt);

    #endregion

    public enum SKPaymentTransactionState {
        Purchasing,
        Purchased,
        Failed,
        Restored,
        Deferred,
        Canceled,
    }

    #region Events
    
    private static void EveryplayIsReady(bool enabled) {
        Global.everyplayEnabled	= enabled;
    }

    #endregion

    #region Signal Methods

    public static Semaphore CreateWaiter(Action callback) {
        // wait for restore purchase.
        Semaphore sem = new Semaphore(0, 1);
        instance.StartCoroutine(WaitOnHandle(sem, callback));
        return sem;
    }

    public static void ReleaseWaiter(Semaphore sem) {
        sem.Release();
    }

    private static IEnumerator WaitOnHandle(WaitHandle handle, Action callback) {
        while (!handle.WaitOne(0)) {
            yield return null;
        }
        callback();
    }

    #endregion

    #region AppStore / Native Receipt Methods

    [DllImport ("__Internal")]
    extern static private bool IOS_Store_getReceiptURL(IntPtr buffer, uint maxBufferLength);

    public static string GetAppStoreReceiptPath() {
        string receipt = null;
        IntPtr buffer = Marshal.AllocHGlobal(256);
        bool result = IOS_Store_getReceiptURL(buffer, 256);
        if (result == true) {
            receipt = Marshal.PtrToStringAuto(buffer);
        }
        Marshal.FreeHGlobal(buffer);
        return receipt;
    }

    #endregion

    #region Game Services API
  
	public static	bool 		UserSignInComplete
		{ get; private set; }
	public static	bool 		SignInPending
		{ get; private set; }
	public static	bool 		UserSignedIn
		{ get { return Social.localUser.authenticated; } }
	public static	bool 		SignInDialogAllowed
		{
			get { return _signInDialogAllowed; }
			set {
				_signInDialogAllowed = value;
				if (value == false)
					return;
				if (SignInPending) {
					SignIn();
				}
			}
		}

	private static void OnUserAuthenticated(bool signedIn) {
		UserSignInComplete = true;
		if (SignedInEvent != null) {
	        SignedInEvent(signedIn);
		}
		if (signedIn) {
			Achievements.Refresh();
		}
    }

	public static void SignIn() {
		SignInPending = false;
		UserSignInComplete = false;
		Social.localUser.Authenticate( OnUserAuthenticated );
    }
	public static void SignOut() {
		SignInPending = false;
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		if (SignedInEvent != null) {
			SignedInEvent(false);
		}
	}

    #endregion

    #region Unity Overrides

    void Awake () {
        Application.targetFrameRate = 60;

        gameObject.AddComponent< QualityManager >();
        instance = this;
        DontDestroyOnLoad (transform.gameObject);

#if !(UNITY_DASHBOARD_WIDGET || UNITY_WEBPLAYER || UNITY_WII || UNITY_ANDROID || UNITY_WP8 || UNITY_IOS)
        // Social API ?
#else
        // Initialise PGS v0.9.44
        GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder builder = 
					new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(builder.Build());
        GooglePlayGames.PlayGamesPlatform.Activate();

		GooglePlayGames.PlayGamesPlatform.Instance.Authenticate( (signedIn) => {
			if (signedIn == true) {
				OnUserAuthenticated(true);
			}
			else {
				if (SignInDialogAllowed) {
					Social.localUser.Authenticate( OnUserAuthenticated );
				}
				else {
					OnUserAuthenticated(false);
					SignInPending = true;
				}
			}
		}, true);
#endif

        // Initialise Everyplay (3.0.2)
		Everyplay.SetDisableSingleCoreDevices(true);
		Everyplay.ReadyForRecording += Global.EveryplayIsReady;

        Debug.Log("Global.Awake 1");
        IAB.Init();
        IAB.CheckLicense();
	    validAppReceiptFound = true;
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus == true) {
            Analytics.Flush();
        }
        if (GameManager.instance != null) {
            GameManager.instance.SetPaused(true);
        }
    }

    void OnApplicationQuit() {
        Analytics.Flush();
    }
    #endregion 

    #region Native Implementation

    public void ProductInfo(string productsString) {
        Debug.Log("*** Product info received from native code: " + productsString);
        if (pendingProductRequestHandler == null) {
            return;
        }

        List<object> productList = Json.Deserialize(productsString) as List<object>;
        Dictionary<string, StoreProduct> products = new Dictionary<string, StoreProduct>(productList.Count);
        for (int i = 0; i < productList.Count; ++i) {
            Dictionary<string, object> productInfo = productList[i] as Dictionary<string,object>;
            StoreProduct product = new StoreProduct();
            product.productIdentifier = productInfo["productId"] as string;
            product.localizedTitle = productInfo["title"] as string;
            product.localizedDescription = productInfo["description"] as string;
            product.price = productInfo["price"] as string;
            products.Add(product.productIdentifier, product);
        }

        StoreProductHandler handler = pendingProductRequestHandler;
        pendingProductRequestHandler = null;

        handler(products);
    }

    public static void GetStoreProducts(string[] product_ids, StoreProductHandler handler) {
        pendingProductRequestHandler = handler;
        IAB.ProductsRequest(product_ids);
    }

    public static bool IsAnyTransactionDeferred() {
        if (deferredTransactions != null && deferredTransactions.Count > 0) {
            return true;
        }
        return false;
    }

    private static void AddDeferredTransaction(string product) {
        if (deferredTransactions == null) {
            deferredTransactions = new List<string>(1);
        }
        if (deferredTransactions.Contains(product) == false) {
            deferredTransactions.Add(product);
        }
    }

    private static void RemoveDeferredTransaction(string product) {
        if (deferredTransactions == null || deferredTransactions.Contains(product) == false) {
            return;
        }
        deferredTransactions.Remove(product);
        if (deferredTransactions.Count == 0) {
            deferredTransactions = null;
        }
    }

    public static void RequestProductPayment(string productStr) {
        IAB.RequestProductPayment(productStr);
    }

    public void TransactionUpdate (string transaction) {
        string[] components = transaction.Split(',');
        string productIdentifier = components[0];
        SKPaymentTransactionState state = (SKPaymentTransactionState)Int32.Parse(components[1]);
        string transactionIdentifier = null;
        if (state == SKPaymentTransactionState.Purchased || state == SKPaymentTransactionState.Restored) {
            transactionIdentifier = components[2];
            Debug.Log("*** TransactionUpdate product:" + productIdentifier + ", state:" + state + ", transactionIdentifier:" + transactionIdentifier);
        }
        else {
            Debug.Log("*** TransactionUpdate product:" + productIdentifier + ", state:" + state);
        }
        if (state == SKPaymentTransactionState.Purchased || state == SKPaymentTransactionState.Restored) {
            ValidatePurchase(productIdentifier, (bool valid) => {
                if (valid == true) {
                    OnTransactionStateHandled(productIdentifier, state, transactionIdentifier);
                }
                if (valid == false) {
                    SendTransactionUpdateEvent(productIdentifier, SKPaymentTransactionState.Failed);
                    string label = (state == SKPaymentTransactionState.Purchased) ? "Purchased" : "Restored";
                    label += "_Invalid";
                    Analytics.IAPEvent(label, productIdentifier);
                }
            });
        }
        else {
            OnTransactionStateHandled(productIdentifier, state, transactionIdentifier);
        }
    }

    public static void SendTransactionUpdateEvent(string productIdentifier, SKPaymentTransactionState state) {
        if (TransactionUpdateEvent != null) {
            TransactionUpdateEvent(productIdentifier, state);
        }
    }

    private static void OnTransactionStateHandled(string productIdentifier, SKPaymentTransactionState state, string transactionIdentifier) {
        if (state == SKPaymentTransactionState.Purchased) {
            if (GameData.IsCoinPack(productIdentifier)) {
                // Apply coin load immediately
                GameData.ApplyCoinPack(productIdentifier, 1);
            }
            else {
                // Apply non-consumable received from store
                GameData.ApplyNonConsumable(productIdentifier);
            }
            RemoveDeferredTransaction(productIdentifier);
        } 
        else if (state == SKPaymentTransactionState.Restored) {
            // Apply non-consumable received from store
            GameData.ApplyNonConsumable(productIdentifier);
            RemoveDeferredTransaction(productIdentifier);
        } 
        else if (state == SKPaymentTransactionState.Failed) {
            RemoveDeferredTransaction(productIdentifier);
        } 
        else if (state == SKPaymentTransactionState.Deferred) {
            AddDeferredTransaction(productIdentifier);
        }

        SendTransactionUpdateEvent(productIdentifier, state);
        if (state != SKPaymentTransactionState.Purchasing) {
            Analytics.IAPEvent(state.ToString(), productIdentifier);
        }
    }

    private static void ValidatePurchase(string productIdentifier, OperationResultHandler resultHandler) {
        resultHandler(true);
    }

    private static bool IsValidPurchase(IAP.AppReceipt appReceipt, string productIdentifier) {
        if (appReceipt == null) {
            return false;
        }
        foreach (IAP.InAppPurchaseReceipt inAppReceipt in appReceipt.in_app) {
            if (inAppReceipt.product_id.Equals(productIdentifier)) {
                return true;
            }
        }
        return false;
    }

    public static bool validAppReceiptFound
    { get; private set; }

    void OnReceiptRefreshed(string result) {
        if (onReceiptRefreshed == null) {
            return;
        }

        AppReceiptHandler handler = onReceiptRefreshed;
        onReceiptRefreshed = null;
        bool success = result.Equals("true");
        if (success == true) {
            LoadAppReceipt(handler);
        }
        else {
            handler(null);
        }
    }

    public static void EnableAppReceiptRefresh () {
        if (appReceiptRefreshEnabled == true)
            return;

        appReceiptRefreshEnabled = true;

        if (onReceiptRefreshed != null) {
            Debug.Log("#### Refreshing App Receipt");
            instance.OnReceiptRefreshed("false");
        }
    }

    static private event Global.AppReceiptHandler onReceiptRefreshed;

    public static void RefreshReceipt(AppReceiptHandler handler) {
        onReceiptRefreshed += handler;  
        
        if (appReceiptRefreshEnabled == true) {
            Debug.Log("#### Refreshing App Receipt");
            handler(null);
        }
    }

    public static void LoadAppReceipt(AppReceiptHandler handler) {
        string path = GetAppStoreReceiptPath();
        if (path != null) {
            IAP.AppReceipt appReceipt = IAP.LoadReceiptFile(path);
            if (appReceipt != null) {
                validAppReceiptFound = true;
                handler(appReceipt);
                return;
            }
        }
        handler(null);
    }

    private static void ApplyNonConsumablePurchases(IAP.AppReceipt appReceipt) {
        if (appReceipt == null || appReceipt.in_app == null)
            return;

        foreach (IAP.InAppPurchaseReceipt iapr in appReceipt.in_app) {
            GameData.ApplyNonConsumable(iapr.product_id);
        }
    }

    public static void RestorePurchases(OperationResultHandler resultHandler) {
        resultHandler(true);
    }

    public static void ApplyPurchase(string productId, string purchaseToken) {
        if (GameData.IsCoinPack(productId)) {
            GameData.ApplyCoinPack(productId, 1);
            IAB.ConsumePurchase(purchaseToken);
        }
        else {
            GameData.ApplyNonConsumable(productId);
        }
    }
    
    public void PurchaseInfo(string jsonObject) {
        Dictionary<string, object> purchaseInfo = Json.Deserialize(jsonObject) as Dictionary<string, object>;
        string  productId      = purchaseInfo["productId"] as string;
        string  purchaseToken  = purchaseInfo["purchaseToken"] as string;

        ApplyPurchase(productId, purchaseToken);
    }

    public void OnActivityResult(string jsonObject) {
        IAB.OnActivityResult(jsonObject);
    }

    #endregion
}
