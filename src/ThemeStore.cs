/*
 * Runs one dialog session per activation. Show stores the closing callback and activates the
 * object; OnEnable then reads the selected season, fills the texts, plays the open trigger and
 * asks Global for the store price. Every change of state goes through EnableInteraction, which
 * sets all three buttons from the season, the coin total, the price answer and any deferred
 * transaction. A store purchase listens to Global.TransactionUpdateEvent until a final state
 * arrives. OnDisable drops that subscription and runs the callback once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// The season store dialog for the selected season: buy it with coins (only when there are enough)
/// or through the store as "season_N". Children: WindowRoot/Title (Text),
/// WindowRoot/Buttons/Button_Coins and WindowRoot/Buttons/Button_Store (Buttons, each with a
/// "Price" Text), WindowRoot/CloseTab/Button. The Animator takes the "Open" and "Close" triggers and
/// the close animation ends with the DisableSelf event, which closes the dialog.
/// </summary>
public class ThemeStore : MonoBehaviour {

    public GameObject transactionStatus;
    public Text transactionStatusText;

    private Animator animator;
    private Text titleText;
    private Button coinsButton;
    private Text coinsPrice;
    private Button storeButton;
    private Text storePrice;
    private Button closeButton;

    private int theme;
    private string productId;
    private bool productAvailable;
    private bool closing;
    private Action onClosed;

    private void Awake() {
        animator = GetComponent<Animator>();
        titleText = transform.Find("WindowRoot/Title").GetComponent<Text>();

        Transform buttonGroup = transform.Find("WindowRoot/Buttons");
        coinsButton = buttonGroup.Find("Button_Coins").GetComponent<Button>();
        coinsPrice = coinsButton.transform.Find("Price").GetComponent<Text>();
        storeButton = buttonGroup.Find("Button_Store").GetComponent<Button>();
        storePrice = storeButton.transform.Find("Price").GetComponent<Text>();
        closeButton = transform.Find("WindowRoot/CloseTab/Button").GetComponent<Button>();

        coinsButton.onClick.AddListener(BuyWithCoins);
        storeButton.onClick.AddListener(StartTransaction);
        closeButton.onClick.AddListener(OnCloseClicked);
    }

    public void Show(Action onClosed) {
        this.onClosed = onClosed;
        gameObject.SetActive(true);
    }

    public void DisableSelf() {
        gameObject.SetActive(false);
    }

    private void EnableInteraction(bool enable) {
        closeButton.interactable = enable;

        // Nothing is offered for a season that is already available.
        enable = enable && !GameData.GetThemeAvailable(theme);
        // For example, 1,200 coins against a season price of 2,500 leaves the coins button off,
        // while the store button can still be on.
        coinsButton.interactable = enable && GameData.GetTotalCoinCount() >= LevelData.themePrice[theme];
        // The store button also waits for the price answer, since productAvailable starts false on
        // every open.
        storeButton.interactable = enable && productAvailable && !Global.IsAnyTransactionDeferred();
    }

    private void OnEnable() {
        theme = RotateThemesController.instance.selectedThemeIndex;
        // Season indexes count from 0 and product ids from 1, so index 1 asks for "season_2".
        productId = "season_" + (theme + 1);
        productAvailable = false;
        closing = false;

        titleText.text = string.Format("Season {0}: {1}", theme + 1, LevelData.GetThemeDisplayName(theme));
        // "N0" gives the current culture's group separators and no decimals, as in 2,500.
        coinsPrice.text = LevelData.themePrice[theme].ToString("N0");
        storePrice.text = string.Empty;

        transactionStatus.SetActive(Global.IsAnyTransactionDeferred());
        transactionStatusText.text = Global.IsAnyTransactionDeferred() ? "Pending Deferred Transaction!" : string.Empty;

        EnableInteraction(true);
        animator.SetTrigger("Open");

        Global.GetStoreProducts(new string[] { productId }, delegate(Dictionary<string, StoreProduct> products) {
            // When the store does not list the product, the price stays empty and the store button
            // stays off.
            if (!products.ContainsKey(productId)) return;

            storePrice.text = products[productId].price;
            productAvailable = true;
            // The answer can arrive after closing has begun, so passing !closing keeps the buttons
            // off during the close animation.
            EnableInteraction(!closing);
        });
    }

    private void OnDisable() {
        Global.TransactionUpdateEvent -= OnTransactionUpdate;

        if (onClosed != null) {
            // The field is cleared before the call, so a callback that calls Show again keeps its
            // new callback for the next close.
            Action callback = onClosed;
            onClosed = null;
            callback();
        }
    }

    private void Update() {
        // Escape works only while the close button is usable, so it does nothing while a store
        // purchase waits for a non-Purchasing update.
        if (!closing && closeButton.interactable && Input.GetKeyDown(KeyCode.Escape)) {
            OnCloseClicked();
        }
    }

    private void OnCloseClicked() {
        // This is set before the trigger so a late price answer cannot turn the buttons back on.
        closing = true;
        EnableInteraction(false);
        animator.SetTrigger("Close");
    }

    private void BuyWithCoins() {
        GameData.SpendCoins(LevelData.themePrice[theme]);
        GameData.SetThemeUnlocked(theme);
        // The save comes after both changes, so it stores the coins spent together with the
        // unlocked season.
        Persist.SaveGame();

        if (CoinTotalText.activeInstance != null) {
            CoinTotalText.activeInstance.Refresh();
        }
        transactionStatus.SetActive(true);
        transactionStatusText.text = "Season Unlocked!";
        EnableInteraction(true);
    }

    private void StartTransaction() {
        EnableInteraction(false);
        // Subscribing before the request means an update raised during RequestProductPayment is
        // not missed.
        Global.TransactionUpdateEvent += OnTransactionUpdate;
        Global.RequestProductPayment(productId);
    }

    private void OnTransactionUpdate(string productIdentifier, Global.SKPaymentTransactionState state) {
        // Updates for any other product are ignored.
        if (productIdentifier != productId) return;

        if (state == Global.SKPaymentTransactionState.Purchasing) {
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Purchasing...";
            return;
        }

        // A deferred purchase keeps following the updates; the close button comes back meanwhile.
        if (state == Global.SKPaymentTransactionState.Deferred) {
            transactionStatus.SetActive(true);
            transactionStatusText.text = "Pending Deferred Transaction!";
        } else {
            Global.TransactionUpdateEvent -= OnTransactionUpdate;
            // Any final state ends the subscription. Canceled also hides the status panel, and
            // states other than Purchased or Failed leave its text empty.
            transactionStatus.SetActive(state != Global.SKPaymentTransactionState.Canceled);
            transactionStatusText.text = state == Global.SKPaymentTransactionState.Purchased ? "Purchase Successful!"
                : state == Global.SKPaymentTransactionState.Failed ? "Purchase Failed!" : string.Empty;
        }
        EnableInteraction(true);
    }
}
