/*
 * Runs the coin store popup. On enable it locks every button, asks Global for the prices of six
 * products and unlocks each product button only if its price comes back. Button 0 plays an ad that
 * rewards 250 coins. Buttons 1 to 6 buy productId 0 to 5: a purchase subscribes
 * OnTransactionUpdate to Global.TransactionUpdateEvent until the purchase is Purchased, Failed or
 * Canceled, or until the store is disabled. Closing plays an animation, and Update deactivates the
 * object once the CoinStorePopOut state ends, which fires onClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class CoinStore : MonoBehaviour {

    /// <summary>
    /// Button 0 is the ad, and buttons 1 to 6 are products, so buttons[i+1] always pairs with
    /// productId[i].
    /// </summary>
    const int BTN_COUNT = 7;
    const int PRODUCT_COUNT = 6;

    public GameObject transactionStatus;
    public Text transactionStatusText;

    private PopupDialog noAdAvailablePopup;
    public UnityEvent onClosed;

    private Animator animator;

    private Transform[] buttons = new Transform[BTN_COUNT];
    private Transform buttonGroup;
    private Text[] titles  = new Text[BTN_COUNT];
    private Text[] prices = new Text[BTN_COUNT];

    private Transform coinDoublerTick;

    private Button closeButton;
    private bool closing = false;

    /// <summary>
    /// Product id of the purchase in progress; updates for any other id are ignored.
    /// </summary>
    private string pendingTransaction;

    /// <summary>
    /// The three product arrays are parallel by index. productAvailable is static, so it is shared
    /// by every store instance and reset on each enable.
    /// </summary>
    private static string[] productDesc = {"Coin Doubler", "Starter Coin Pack", "Booster Coin Pack", "Survivor Coin Pack", "Huge Coin Pack", "Mega Coin Pack"};
    private static string[] productId = {"coin_doubler", "coinpack_a", "coinpack_b", "coinpack_c", "coinpack_e", "coinpack_f"};
    private static bool[] productAvailable = new bool[PRODUCT_COUNT];

    private void Awake() {
        animator = GetComponent<Animator>();
        // Looked up by exact child name, so the hierarchy must use this same spelling.
        noAdAvailablePopup = transform.Find("NoAdAvaialblePopup").GetComponent<PopupDialog>();

        buttonGroup = transform.Find("WindowRoot/Buttons");
        // Needs at least seven children under WindowRoot/Buttons, in order, each with Title and
        // Price Text children.
        for (int i = 0; i < BTN_COUNT; i++) {
            buttons[i] = buttonGroup.GetChild(i);
            titles[i] = buttons[i].Find("Title").GetComponent<Text>();
            prices[i] = buttons[i].Find("Price").GetComponent<Text>();
        }

        // Starts at 1 because the coin doubler has no coin amount; for example, i = 1 writes the
        // coinpack_a value into buttons[2].
        for (int i = 1; i < PRODUCT_COUNT; i++) {
            buttons[i+1].Find("Amount").GetComponent<Text>().text = GameData.GetCoinPackValue(productId[i]).ToString("N0");
        }

        coinDoublerTick = buttons[1].Find("Tick");

        closeButton = transform.Find("WindowRoot/CloseTab/Button").GetComponent<Button>();
        closeButton.onClick.AddListener(OnCloseClicked);

        buttons[0].GetComponent<Button>().onClick.AddListener(PlayAd);
        // Each delegate captures a fixed array index, not a loop variable, so every button keeps
        // its own product.
        buttons[1].GetComponent<Button>().onClick.AddListener(delegate { StartTransaction(productId[0]); });
        buttons[2].GetComponent<Button>().onClick.AddListener(delegate { StartTransaction(productId[1]); });
        buttons[3].GetComponent<Button>().onClick.AddListener(delegate { StartTransaction(productId[2]); });
        buttons[4].GetComponent<Button>().onClick.AddListener(delegate { StartTransaction(productId[3]); });
        buttons[5].GetComponent<Button>().onClick.AddListener(delegate { StartTransaction(productId[4]); });
        buttons[6].GetComponent<Button>().onClick.AddListener(delegate { StartTransaction(productId[5]); });
    }

    public void DisableSelf() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Single place that decides interactivity. allowClose sets the close button separately from
    /// enable.
    /// </summary>
    private void EnableInteraction(bool enable, bool allowClose=true) {
        closeButton.interactable = allowClose;

        // A deferred transaction locks the ad and product buttons but leaves the close button
        // alone.
        enable = enable && !Global.IsAnyTransactionDeferred();
        buttons[0].GetComponent<Button>().interactable = enable;

        for (int i = 0; i < PRODUCT_COUNT; i++) {
            // A product button unlocks only after its price has arrived.
            buttons[i+1].GetComponent<Button>().interactable = enable && productAvailable[i];
        }

        // An owned coin doubler disables its button whatever enable says.
        if (GameData.HasCoinDoubler()) {
            buttons[1].GetComponent<Button>().interactable = false;
        }
    }

    private void OnEnable() {
        // Everything, close included, stays locked until the price callback runs; if it never
        // runs, the store cannot be closed.
        EnableInteraction(false, false);

        if (Global.IsAnyTransactionDeferred()) {
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Pending Deferred Transaction!";
        }

        animator.SetTrigger("Open");

        closing = false;

        // Clears titles, prices and availability on each opening so no stale prices are reused.
        for (int i = 0; i < PRODUCT_COUNT; i++) {
            titles[i+1].text = productDesc[i];
            prices[i+1].text = string.Empty;
            buttons[i+1].GetComponent<Button>().interactable = false;
            productAvailable[i] = false;
        }

        bool coinDoubler = GameData.HasCoinDoubler();
        coinDoublerTick.gameObject.SetActive(coinDoubler);
        prices[1].gameObject.SetActive(!coinDoubler);

        // Products missing from the returned dictionary keep an empty price and a disabled button.
        Global.GetStoreProducts(productId, delegate(System.Collections.Generic.Dictionary<string, StoreProduct> products) {
            for (int i = 0; i < PRODUCT_COUNT; i++) {
                if (!products.ContainsKey(productId[i])) continue;

                prices[i+1].text = products[productId[i]].price;
                productAvailable[i] = true;
            }

            EnableInteraction(true, true);
        });
    }

    private void OnDisable() {
        // Drops any subscription so a hidden store gets no transaction updates.
        Global.TransactionUpdateEvent -= OnTransactionUpdate;

        // Fires on every disable, whether after the close animation or through DisableSelf.
        onClosed.Invoke();
	}

    private void Update() {
        if (closing) {
            var state = animator.GetCurrentAnimatorStateInfo(0);
            // normalizedTime reaches 1 when the current state has played through once. The name
            // check stops the object from hiding while another state is still running.
            if (state.normalizedTime >= 1.0f) {
                if (state.IsName("CoinStorePopOut")) {
                    gameObject.SetActive(false);
                }
            }
        } else {
            // Escape works only while the close button is interactable, so it obeys the same locks
            // as the button.
            if (closeButton.interactable && Input.GetKeyDown(KeyCode.Escape)) {
                OnCloseClicked();
            }
        }
    }

    private void OnCloseClicked() {
        EnableInteraction(false, false);
        transactionStatus.SetActive(false);
        transactionStatusText.text = string.Empty;
        animator.SetTrigger("Close");
        closing = true;
    }

    private void OnTransactionUpdate(string productIdentifier, Global.SKPaymentTransactionState state) {
        // Updates for other products, or any update after pendingTransaction is cleared, are
        // dropped.
        if (productIdentifier != pendingTransaction) return;

        if (state == Global.SKPaymentTransactionState.Purchasing) {
            // The buttons stay locked from StartTransaction while purchasing.
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Purchasing...";

        } else if (state == Global.SKPaymentTransactionState.Deferred) {
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Pending Deferred Transaction!";

            // A deferred purchase lets the player close the store but stays subscribed for later
            // updates.
            EnableInteraction(false, true);

        } else if (state == Global.SKPaymentTransactionState.Purchased) {
            // Purchased, Failed and Canceled each end the purchase by clearing it and
            // unsubscribing.
            pendingTransaction = null;
            Global.TransactionUpdateEvent -= OnTransactionUpdate;

            EnableInteraction(true, true);
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Purchase Successful!";
            if (CoinTotalText.activeInstance != null) {
                CoinTotalText.activeInstance.AnimatedRefresh();
            }

            // Refreshes the tick and price in case the item bought was the coin doubler.
            bool coinDoubler = GameData.HasCoinDoubler();
            coinDoublerTick.gameObject.SetActive(coinDoubler);
            prices[1].gameObject.SetActive(!coinDoubler);

        } else if (state == Global.SKPaymentTransactionState.Failed) {
            pendingTransaction = null;
            Global.TransactionUpdateEvent -= OnTransactionUpdate;

            EnableInteraction(true, true);
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Purchase Failed!";

        } else if (state == Global.SKPaymentTransactionState.Canceled) {
            pendingTransaction = null;
            Global.TransactionUpdateEvent -= OnTransactionUpdate;

            EnableInteraction(true, true);
            // On a cancel the status line is hidden instead of showing a message.
            transactionStatus.SetActive(false);
        }
    }

	public void PlayAd() {
        // When no ad is ready, Analytics records accepted but not shown, the popup opens and the
        // buttons stay as they were.
        if (Advertisement.isInitialized && Advertisement.IsReady()) {
            // Locks everything, close included, until the ad result callback runs.
            EnableInteraction(false, false);
            var options = new ShowOptions();
            options.resultCallback = result => {
                if (result == ShowResult.Finished) {
                    GameData.AddCoinsByAd(250);
                    if (CoinTotalText.activeInstance != null) {
                        CoinTotalText.activeInstance.AnimatedRefresh();
                    }

                    Analytics.AdvertisingEvent("CoinStore", true, true);
                }
                else {
                    Analytics.AdvertisingEvent("CoinStore", true, false);
                }
                // Unlocks the buttons after any ad result, not only a finished one.
                EnableInteraction(true, true);
            };
            Advertisement.Show (null, options);
        } else {
            Analytics.AdvertisingEvent("CoinStore", true, false);
            noAdAvailablePopup.Show();
        }
	}

    private void StartTransaction(string product) {
        // Locks close as well, so the store stays open until a transaction state arrives.
        EnableInteraction(false, false);

        pendingTransaction = product;
        // Subscribes before the request so an update raised during RequestProductPayment is still
        // caught.
        Global.TransactionUpdateEvent += OnTransactionUpdate;
        Global.RequestProductPayment(product);
    }
}
