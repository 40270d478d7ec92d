/*
 * Runs Google Play in-app billing for coin, cash and life packs and attaches store data to the
 * GameController extras. RequestProductList gathers the SKUs and starts billing init. The
 * billing-supported callback then queries inventory, and the inventory result fills each extra's
 * storeProduct, marks the store synchronized and raises onSyncronized. PurchaseProduct consumes an
 * already owned SKU first and buys again only after the consume succeeds. A successful purchase
 * goes to ServerController for verification, and a verified response refreshes the profile and
 * restores level state. Callbacks are attached to the billing manager's static events only while
 * the component is enabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using Amf;

public class StoreController : MonoBehaviour {
    public delegate void OnSyncronizedDelegate();
    /// <summary>
    /// Raised when inventory querying ends, whether it succeeded or failed; listeners cannot tell
    /// which.
    /// </summary>
    public event OnSyncronizedDelegate onSyncronized;

    private static StoreController _instance;
    private string googlePlayPublicKey;
    /// <summary>
    /// Set by both inventory callbacks; while true, RequestProductList returns at once, so SKUs are
    /// not queried again.
    /// </summary>
    private bool _isSyncronized = false;
    /// <summary>
    /// Purchases the store reported as owned, kept so PurchaseProduct can consume an owned SKU
    /// before buying it again; null until the first inventory query succeeds.
    /// </summary>
    private List<Prime31.GooglePurchase> _purchases;
    /// <summary>
    /// SKUs waiting to be queried; filled by RequestProductList and drained by OnBillingSupported.
    /// </summary>
    private List<string> _skus = new List<string>();
    /// <summary>
    /// Product ids whose purchase awaits server verification; the oldest one is dropped on each
    /// verified response.
    /// </summary>
    private List<string> _purchasedProducts = new List<string>();
    /// <summary>
    /// Starts true until the billing manager reports otherwise, so CanMakePayments allows purchases
    /// before init answers.
    /// </summary>
    private bool _isBillingSupported = true;

    #region PROPERTIES

    public bool IsSyncronized {
        get { return _isSyncronized; }
        set { _isSyncronized = value; }
    }

    /// <summary>
    /// Creates the controller lazily on a new persistent GameObject under the shared controller
    /// holder and sets the key later passed to billing init, so all callers share one instance.
    /// </summary>
    public static StoreController Instance {
        get {
            if (_instance == null) {
                GameObject bootstrap = new GameObject("StoreController");
                GameObject.DontDestroyOnLoad(bootstrap);
                _instance = bootstrap.AddComponent<StoreController>();
                bootstrap.transform.parent = Common.GetControllerHolder();
                _instance.googlePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

            }
            return _instance;
        }
    }

    #endregion

    #region UNITY_CALLBACKS
    /// <summary>
    /// Clears the static reference only when this is the live singleton, so the next Instance
    /// access builds a fresh one.
    /// </summary>
    void OnDestroy() {
        _skus = null;
        _purchases = null;
        _purchasedProducts = null;
        if (_instance == this) {
            _instance = null;
        }
    }

    /// <summary>
    /// The billing manager's events are static, so they would keep calling this component after it
    /// is disabled unless OnDisable removes these same handlers.
    /// </summary>
    void OnEnable() {
        Prime31.GoogleIABManager.billingSupportedEvent += OnBillingSupported;
        Prime31.GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
        Prime31.GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        Prime31.GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        Prime31.GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        Prime31.GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseCompleteAwaitingVerification;
        Prime31.GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
    }

    void OnDisable() {
        Prime31.GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
        Prime31.GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
        Prime31.GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        Prime31.GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
        Prime31.GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        Prime31.GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
        Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnPurchaseCompleteAwaitingVerification;
        Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;

    }

    #endregion
    #region PAYMENTS
    /// <summary>
    /// Builds the SKU list from the GameController extras and starts billing init; inventory is
    /// queried later from OnBillingSupported. The list is rebuilt only when empty, which avoids
    /// duplicate SKUs across repeated calls.
    /// </summary>
    public void RequestProductList() {
        if (_isSyncronized) {
            return;
        }

        if (_skus.Count == 0) {
            if (GameController.Instance.extraCoins != null) {
                // Keys coins1 to coins5, cash6 to cash10 and lives11 to lives14 are indexed
                // without a ContainsKey check, while coins15 and cash16 are optional, giving at
                // most 16 SKUs.
                for (int i = 1; i <= 5; i++) {
                    _skus.Add(GameController.Instance.extraCoins["coins" + i].IdForStore);
                }
                if (GameController.Instance.extraCoins.ContainsKey("coins15")) {
                    _skus.Add(GameController.Instance.extraCoins["coins15"].IdForStore);
                }
            } else {
                Debug.LogError("[StoreController] [RequestProductList] GameController.Instance.extraCoins is NULL");
            }

            if (GameController.Instance.extraCash != null) {
                for (int i = 6; i <= 10; i++) {
                    _skus.Add(GameController.Instance.extraCash["cash" + i].IdForStore);
                }
                if (GameController.Instance.extraCash.ContainsKey("cash16")) {
                    _skus.Add(GameController.Instance.extraCash["cash16"].IdForStore);
                }
            } else {
                Debug.LogError("[StoreController] [RequestProductList] GameController.Instance.extraCash is NULL");
            }

            if (GameController.Instance.extraLives != null) {
                for (int i = 11; i <= 14; i++) {
                    _skus.Add(GameController.Instance.extraLives["lives" + i].IdForStore);
                }
            } else {
                Debug.LogError("[StoreController] [RequestProductList] GameController.Instance.extraLives is NULL");
            }
        }

        // Init answers through billingSupportedEvent or billingNotSupportedEvent, whose handlers
        // continue the flow.
        Prime31.GoogleIAB.init(googlePlayPublicKey);
    }

    /// <summary>
    /// Does nothing when billing is unsupported or quantity is not positive; quantity is otherwise
    /// unused. An owned SKU is consumed first, and OnConsumePurchaseSucceeded then starts the
    /// purchase.
    /// </summary>
    public void PurchaseProduct(string sku, int quantity) {
        if (CanMakePayments() && quantity > 0) {
            if (_purchases != null && _purchases.Count > 0) {
                for (int i = 0; i < _purchases.Count; i++) {
                    if (_purchases[i].productId == sku) {
                        Prime31.GoogleIAB.consumeProduct(sku);
                        return;
                    }
                }
                PurchaseProductInternal(sku);
            } else {
                PurchaseProductInternal(sku);
            }
        }
    }

    void PurchaseProductInternal(string sku) {
        Prime31.GoogleIAB.purchaseProduct(sku, "payload that gets stored and returned");
    }

    public bool CanMakePayments() {
        return _isBillingSupported;
    }

    void OnBillingSupported() {
        _isBillingSupported = true;
        // At most 20 SKUs go into one query, and the queried ones are then removed from the front
        // of _skus; the at most 16 SKUs RequestProductList adds fit in a single query.
        int numItems = _skus.Count <= 20 ? _skus.Count : 20;
        string[] skuBuffer = new string[numItems];
        for (int i = 0; i < numItems; i++) {
            skuBuffer[i] = _skus[i];
        }
        Prime31.GoogleIAB.queryInventory(skuBuffer);
        for (int i = 0; i < numItems; i++) {
            _skus.RemoveAt(0);
        }
    }

    void OnBillingNotSupported(string error)
    {
        _isBillingSupported = false;
    }


    /// <summary>
    /// Store ids are matched to extras by the text after the last dot, e.g. 'a.b.coins3' gives key
    /// 'coins3'; coins are checked first, then cash, then lives, and the first match wins.
    /// </summary>
    void OnQueryInventorySucceeded(List<Prime31.GooglePurchase> purchases, List<Prime31.GoogleSkuInfo> skus)
    {
        _purchases = purchases;
        foreach (Prime31.GoogleSkuInfo skuInfo in skus) {
            string[] parts = skuInfo.productId.Split('.');
            if (parts.Length > 0) {
                string cleanId = parts[parts.Length - 1];

                bool extraFound = false;
                if (GameController.Instance.extraCoins.ContainsKey(cleanId)) {
                    GameController.Instance.extraCoins[cleanId].storeProduct = skuInfo;
                    extraFound = true;
                }
                if (!extraFound && GameController.Instance.extraCash.ContainsKey(cleanId)) {
                    GameController.Instance.extraCash[cleanId].storeProduct = skuInfo;
                    extraFound = true;
                }
                if (!extraFound && GameController.Instance.extraLives.ContainsKey(cleanId)) {
                    GameController.Instance.extraLives[cleanId].storeProduct = skuInfo;
                    extraFound = true;
                }
                if (!extraFound) {
                    Debug.LogWarning("[StoreController] [OnQueryInventorySucceeded] cannot find extra by key [" + cleanId + "]");
                }
            }
        }

        _isSyncronized = true;
        if (onSyncronized != null) {
            onSyncronized();
        }
    }

    /// <summary>
    /// Failure still marks the store synchronized and raises onSyncronized, so waiting listeners go
    /// on; storeProduct values stay as they were.
    /// </summary>
    void OnQueryInventoryFailed(string error)
    {
        _isSyncronized = true;
        if (onSyncronized != null) {
            onSyncronized();
        }
    }
    

    /// <summary>
    /// Records the purchase as owned so a later PurchaseProduct consumes it first, queues the id
    /// for verification, and sends the pack number to the server.
    /// </summary>
    void OnPurchaseSucceeded(Prime31.GooglePurchase response)
    {
        if (_purchases != null) {
            _purchases.Add(response);
        }
        _purchasedProducts.Add(response.productId);
        string[] parts = response.productId.Split('.');
        if (parts.Length > 0) {
            string cleanId = parts[parts.Length - 1];
            // Removing the category words leaves the pack number, e.g. 'coins3' becomes '3' and
            // 'lives12' becomes '12'.
            string idInt = cleanId.Replace("coins", string.Empty);
            idInt = idInt.Replace("cash", string.Empty);
            idInt = idInt.Replace("lives", string.Empty);
            // One handler is added per purchase and removed again when OnVerifyPaymentResponse
            // runs.
            ServerController.Instance.OnPurchaseVerified += OnVerifyPaymentResponse; 
            ServerController.Instance.SendVerifyAndroidPaymentRequest(
                response.orderId,
                idInt,
                response.originalJson,
                response.signature
                );
        }

    }

    /// <summary>
    /// Shows the store's error text, hides the loading indicator and, in the level scene, clears
    /// the pending booster so a later verified purchase does not reopen its buy dialog.
    /// </summary>
    void OnPurchaseFailed(string error, int responce)
    {
        Debug.LogError("[StoreController] [OnPurchaseFailed] Message = " + error);
        SimpleMessageDialog messageDialog = DialogsController.Instance.GetSimpleMessageDialog();
        messageDialog.title = "Dialogs.Payment.ErrorTitle";
        messageDialog.message = "Dialogs.Payment.MessageFromStore";
        messageDialog.messageDetails = error;
        DialogsController.Instance.Show(messageDialog.gameObject, true);
        DialogsController.Instance.HideLoading();

        if (GameController.Instance.sceneName == "level") {
            GameLevelController.Instance.boosterPurchasining = Boosters.none;
            GameLevelController.Instance.boosterPurchasiningIcon = null;
        }
    }

    void OnPurchaseCompleteAwaitingVerification(string s1, string s2){}

    /// <summary>
    /// Removes the first owned entry for the consumed SKU and then buys it again, finishing the
    /// consume-then-buy path started in PurchaseProduct.
    /// </summary>
    void OnConsumePurchaseSucceeded(Prime31.GooglePurchase response){
        if (_purchases != null) {
            for (int i = 0; i < _purchases.Count; i++) {
                if (_purchases[i].productId == response.productId) {
                    _purchases.RemoveAt(i);
                    break;
                }
            }
        }
        PurchaseProductInternal(response.productId);
    }

    /// <summary>
    /// Same error handling as OnPurchaseFailed; the purchase is not retried.
    /// </summary>
    void OnConsumePurchaseFailed(string error){
        SimpleMessageDialog messageDialog = DialogsController.Instance.GetSimpleMessageDialog();
        messageDialog.title = "Dialogs.Payment.ErrorTitle";
        messageDialog.message = "Dialogs.Payment.MessageFromStore";
        messageDialog.messageDetails = error;
        DialogsController.Instance.Show(messageDialog.gameObject, false);
        DialogsController.Instance.HideLoading();

        if (GameController.Instance.sceneName == "level") {
            GameLevelController.Instance.boosterPurchasining = Boosters.none;
            GameLevelController.Instance.boosterPurchasiningIcon = null;
        }
    }

    
    /// <summary>
    /// Unsubscribes first so each response is handled once. On success it drops the oldest queued
    /// product id, reloads the profile and, in the level scene, unpauses only when no dialog is
    /// open, then reopens the booster buy dialog if a booster purchase was pending.
    /// </summary>
    void OnVerifyPaymentResponse(string result) {
        ServerController.Instance.OnPurchaseVerified -= OnVerifyPaymentResponse; 
        if (result == "0") {
            // failed verification
        } else {
            if (_purchasedProducts.Count > 0) {
                _purchasedProducts.RemoveAt(0);
            }
            ServerController.Instance.UpdateProfile();
            DialogsController.Instance.HideLoading();

            if (GameController.Instance.sceneName == "level") {
                if (DialogsController.Instance.OpenedDialogs < 1) {
                    GameLevelController.Instance.PauseByDialog(null, false);
                    GameLevelController.Instance.paused = false;
                } else {
                    GameLevelController.Instance.paused = true;
                }

                if (GameLevelController.Instance.boosterPurchasining != Boosters.none) {
                    BuyBoosterDialog buyDialog = DialogsController.Instance.GetDialog("BuyBoosterDialog") as BuyBoosterDialog;
                    buyDialog.boosterName = GameLevelController.Instance.boosterPurchasining;
                    buyDialog.boosterIconManager = GameLevelController.Instance.boosterPurchasiningIcon;
                    DialogsController.Instance.Show(buyDialog.gameObject, false);
                }
                // Cleared after either branch so a pending booster is acted on once.
                GameLevelController.Instance.boosterPurchasining = Boosters.none;
                GameLevelController.Instance.boosterPurchasiningIcon = null;
            }
        }
    }
    #endregion
}
