using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Persistent purchase singleton and Unity IAP store listener. Store callbacks arrive
/// asynchronously, so dialogs and the canvas are looked up again at the moment they are needed.
/// </summary>
public class Purchaser : SingletonMonoBehaviour<Purchaser>, IStoreListener
{
    private IStoreController m_StoreController;          // The Unity Purchasing system.
    private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private UpgradeGamenScript UpGamenSc;
    private PlayerDataManagerScript PDataMSc;
    private GameObject ParentCanvasObj;
    public GameObject PreKakinOKObj;
    public GameObject PreKakinWaitObj;
    private GameObject KakinWaitObj;
    public string kProductID_AtkUp = "kannagi_lvup_atk_15.com.elvirix";
    public string kProductID_DefUp = "kannagi_lvup_def_15.com.elvirix";
    public string kProductID_SoulUp = "kannagi_lvup_soul_3.com.elvirix";
    public string kProductID_HPUp = "kannagi_lvup_hp_1.com.elvirix";
    public string kProductID_RangeUp = "kannagi_lvup_windleng_1.com.elvirix";
    public string kProductID_ForceUp = "kannagi_lvup_windpow_1.com.elvirix";
    public string kProductID_AllUp = "kannagi_lvup_all.com.elvirix";
    public string kProductID_TamaUp = "kannagi_lvup_tama_1.com.elvirix";

    void Awake()
    {
        // If this is not the first instance - destroy it.
        if (this != Instance)
        {
            // Only one instance may listen to the store. A duplicate created on scene reload
            // destroys itself before it touches the player data reference.
            Destroy(gameObject);
            return;
        }
        // Set this as the first instance.
        DontDestroyOnLoad(this);
        // Cached once, so the player data singleton must already exist by the time this Awake
        // runs.
        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
    }

    /// <summary>
    /// Safe to call more than once. Initialization starts only while no controller has been
    /// received.
    /// </summary>
    public void PurchaserInit()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Optional link to the upgrade screen. While it is unset, purchases still apply and save but
    /// no bars are redrawn.
    /// </summary>
    public void SetUpGamen(GameObject go)
    {
        UpGamenSc = go.GetComponent<UpgradeGamenScript>();
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // The Google Play public key must be set before Initialize is called, because the builder
        // is consumed by that call.
        var google = builder.Configure<IGooglePlayConfiguration>();
        google.SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        // Consumables

        builder.AddProduct(kProductID_AtkUp, ProductType.Consumable);
        // Every upgrade is registered as consumable so it can be bought repeatedly.
        // ProcessPurchase must have a matching branch for each ID added here.
        builder.AddProduct(kProductID_DefUp, ProductType.Consumable);
        builder.AddProduct(kProductID_SoulUp, ProductType.Consumable);
        builder.AddProduct(kProductID_HPUp, ProductType.Consumable);
        builder.AddProduct(kProductID_RangeUp, ProductType.Consumable);
        builder.AddProduct(kProductID_ForceUp, ProductType.Consumable);
        builder.AddProduct(kProductID_TamaUp, ProductType.Consumable);
        builder.AddProduct(kProductID_AllUp, ProductType.Consumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // Consumables

    public void Buy_AtkUp_Consumable()
    {
        BuyProductID(kProductID_AtkUp);
    }

    public void Buy_DefUp_Consumable()
    {
        BuyProductID(kProductID_DefUp);
    }

    public void Buy_SoulUp_Consumable()
    {
        BuyProductID(kProductID_SoulUp);
    }

    public void Buy_HPUp_Consumable()
    {
        BuyProductID(kProductID_HPUp);
    }

    public void Buy_RangeUp_Consumable()
    {
        BuyProductID(kProductID_RangeUp);
    }

    public void Buy_TamaUp_Consumable()
    {
        BuyProductID(kProductID_TamaUp);
    }

    public void Buy_ForceUp_Consumable()
    {
        BuyProductID(kProductID_ForceUp);
    }

    public void Buy_AllUp_Consumable()
    {
        BuyProductID(kProductID_AllUp);
    }

    void BuyProductID(string productId)
    {
        // The canvas is looked up lazily and only once. If no "DialogCanvas" exists in the current
        // scene, the Instantiate calls below throw.
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }
        // With no network the buy is refused up front. The player sees a popup and the store is
        // never contacted.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            var popupscript = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
            popupscript.SetSetumei("ネットワークに\n接続できません。\n通信状態を確認して下さい。");
            popupscript.SetTitle("通信異常");
        }
        else
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // The wait dialog is shown before the purchase starts. Both ProcessPurchase
                    // and OnPurchaseFailed remove it, so every path that starts a purchase must
                    // end in one of them.
                    ViewKakinWaitDialog();
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    // This path and the not-initialized path give the player no popup.
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                // ... report the unavailability of Purchasing. 
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
         else {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Validates the receipt, applies the matching upgrade, saves it and shows the result. The
    /// return value is always Complete, so the store never redelivers this purchase.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        var validPurchase = true; // Presume valid for platforms with no R.V.

        // Prepare the validator with the secrets we prepared in the Editor
        // obfuscation window.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        // Validate throws IAPSecurityException on a bad receipt. That throw is the only thing that
        // turns validPurchase false.
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(args.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
            if (ParentCanvasObj == null)
            {
                ParentCanvasObj = GameObject.Find("DialogCanvas");
            }
            var popupscript = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
            popupscript.SetSetumei("処理に失敗しました。");
            popupscript.SetTitle("課金");
        }

        // Matching is ordinal and exact on the product ID. An unknown ID is only logged, yet the
        // purchase is still marked Complete below.
        if (validPurchase)
        {
            if (String.Equals(args.purchasedProduct.definition.id, kProductID_AtkUp, StringComparison.Ordinal))
            {
                KakinAtkUp();
                SavePlayData("珠威力が 15 上昇しました。");
            }
            else if (String.Equals(args.purchasedProduct.definition.id, kProductID_DefUp, StringComparison.Ordinal))
            {
                KakinDefUp();
                SavePlayData("防御力が 15 上昇しました。");
            }
            else if (String.Equals(args.purchasedProduct.definition.id, kProductID_SoulUp, StringComparison.Ordinal))
            {
                KakinSoulUp();
                SavePlayData("獲得魂量が 3 上昇しました。");
            }
            else if (String.Equals(args.purchasedProduct.definition.id, kProductID_HPUp, StringComparison.Ordinal))
            {
                KakinHpUp();
                SavePlayData("体力が 1 上昇しました。");
            }
            else if (String.Equals(args.purchasedProduct.definition.id, kProductID_RangeUp, StringComparison.Ordinal))
            {
                KakinRangeUp();
                SavePlayData("神風射程が 1 上昇しました。");
            }
            else if (String.Equals(args.purchasedProduct.definition.id, kProductID_ForceUp, StringComparison.Ordinal))
            {
                KakinPowUp();
                SavePlayData("神風威力が 1 上昇しました。");
            }
            else if (String.Equals(args.purchasedProduct.definition.id, kProductID_AllUp, StringComparison.Ordinal))
            {
                KakinAllUp();
                // This message is longer, so it uses a smaller font, 32 instead of the default 34.
                SavePlayData("珠威力が 15 上昇しました。\n防御力が 15 上昇しました。\n獲得魂量が 3 上昇しました。\n体力、神風射程、神風威力が\n 1 上昇しました。", 32);
            }
            else if (String.Equals(args.purchasedProduct.definition.id, kProductID_TamaUp, StringComparison.Ordinal))
            {
                KakinTamaNumUp();
                SavePlayData("ヒエの珠数が 1 上昇しました。");
            }
            else
            {
                Debug.Log(String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
            }
        }

        // Tells the result screen, if one is loaded, that a purchase happened. The object is found
        // by name, so renaming it silently skips this step.
        var ReSc = GameObject.Find("ResultManager");
        if (ReSc != null)
        {
            ReSc.GetComponent<ResultManagerScript>().KakinFlg = true;
        }
        SingletonMonoBehaviour<AdManager>.Instance.HideCustomBanner();
        // The wait dialog is closed whether or not the receipt was valid.
        DestroyKakinWaitDialog();
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Maps each store failure reason to a Japanese popup. When the reason is unknown, network
    /// reachability decides which message is shown.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // The wait dialog is removed first so the error popup is not covered by it.
        DestroyKakinWaitDialog();
        string popup_st;
        if (failureReason == PurchaseFailureReason.PurchasingUnavailable)
        {
            popup_st = "購入機能が利用できません。\n機能制限を確認して下さい。";
            //Purchases are not allowed.
        }
        else if (failureReason == PurchaseFailureReason.DuplicateTransaction)
        {
            popup_st = "新たに購入をリクエストしましたが、すでに購入処理中でした。";
            //Purchase is already being processed.
        }
        else if (failureReason == PurchaseFailureReason.ProductUnavailable)
        {
            popup_st = "購入できる商品ではありません。";
            //The purchase is being made for a product that is not found with the app store.
        }
        else if (failureReason == PurchaseFailureReason.SignatureInvalid)
        {
            popup_st = "課金レシートのシグネチャ検証に失敗しました。";
        }
        else if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            popup_st = "購入は キャンセル\nされました。";
            //The purchase was cancelled.
        }
        else if (failureReason == PurchaseFailureReason.PaymentDeclined)
        {
            popup_st = "支払いに問題が発生しました。";
        }
        else
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                popup_st = "ネットワークに接続できません。\n通信状態を確認して下さい。";
            }
            else
            {
                popup_st = "問題が発生しました。\n購入を中止します。";
                //Some other unknown failure.
            }
        }

        SingletonMonoBehaviour<AdManager>.Instance.HideCustomBanner();
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }
        var popupscript = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
        popupscript.SetSetumei(popup_st);
        popupscript.SetTitle("課金");
    }

    //課金成功時処理

    private void SavePlayData(string pop_st, float fsize = 34)
    {
        PDataMSc.SaveData();
        if (UpGamenSc != null)
        {
            UpGamenSc.RedrawKakin();
        }
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }
        var popupscript = Instantiate(PreKakinOKObj, ParentCanvasObj.transform).GetComponent<PopupScript>();
        popupscript.SetSetumei(pop_st, fsize);
        popupscript.SetTitle("課金");
        // Keeps the popup above any sibling dialogs on the same canvas.
        popupscript.gameObject.transform.SetAsLastSibling();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_POWERUP, false);
    }

    /// <summary>
    /// The amounts added here must match the popup texts in ProcessPurchase, for example 15 for
    /// attack and defense and 3 for soul gain.
    /// </summary>
    void KakinAtkUp()
    {
        PDataMSc.ChangeLvData(EN_LV_KIND.ATK, 15);
    }

    void KakinDefUp()
    {
        PDataMSc.ChangeLvData(EN_LV_KIND.DEF, 15);
    }

    void KakinSoulUp()
    {
        PDataMSc.ChangeLvData(EN_LV_KIND.POINT_UP, 3);
    }

    void KakinHpUp()
    {
        PDataMSc.ChangeLvData(EN_LV_KIND.HP, 1);
    }

    void KakinRangeUp()
    {
        PDataMSc.ChangeLvData(EN_LV_KIND.TAMA_RANGE, 1);
    }

    void KakinPowUp()
    {
        PDataMSc.ChangeLvData(EN_LV_KIND.TAMA_POWER, 1);
    }

    /// <summary>
    /// Applies the six stat boosts one after another. The bead count (TAMA_NUM) is not part of this
    /// bundle.
    /// </summary>
    void KakinAllUp()
    {
        KakinAtkUp();
        KakinDefUp();
        KakinSoulUp();
        KakinHpUp();
        KakinRangeUp();
        KakinPowUp();
    }

    void KakinTamaNumUp()
    {
        PDataMSc.ChangeLvData(EN_LV_KIND.TAMA_NUM, 1);
    }

    void ViewKakinWaitDialog()
    {
        if (ParentCanvasObj == null)
        {
            ParentCanvasObj = GameObject.Find("DialogCanvas");
        }
        // Only the newest wait dialog is tracked. If a second one is opened before the first is
        // destroyed, the first is left on screen.
        KakinWaitObj = Instantiate(PreKakinWaitObj, ParentCanvasObj.transform);
    }

    void DestroyKakinWaitDialog()
    {
        if (KakinWaitObj != null)
        {
            Destroy(KakinWaitObj);
        }
    }
}
