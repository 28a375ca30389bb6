/*
 * Wraps Google Play in-app billing behind static methods and events for the rest of the game. Init
 * subscribes to the billing callbacks and immediately queries inventory. A purchase goes from
 * Purchase to a receipt awaiting verification, then server verification. Single-purchase packs are
 * then applied directly; other packs go through a consume step before PurchaseComplete applies
 * them. Inventory queries both refresh displayed prices and re-verify owned purchases. Purchase,
 * verification and consume failures report a cancel for the store ID of the most recent Purchase
 * call.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class FStorekit {

    protected static bool mRestoringPurchases;

    //global subscription events
    public static event Action PricesUpdatedEvent;
    public static event Action<string> PurchaseCompleteEvent;
    public static event Action<string> PurchaseCanceledEvent;
    public static event Action RestorePurchasesSucceededEvent;
    public static event Action RestorePurchasesFailedEvent;

    /// <summary>
    /// Calls to Log are removed at compile time unless the DEBUG_IAP symbol is defined, so their
    /// arguments are not evaluated then.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_IAP")]
    public static void Log(string str)
    {
        Debug.Log("IAP: " + str);
    }

    public static bool Available {
        get {
            return true;
        }
    }

    /// <summary>
    /// Must run before any purchase so the callbacks are wired. It ends by querying inventory,
    /// which also restores purchases and loads prices.
    /// </summary>
    public static void Init()
    {
        FComboServer.ServerURLUpdatedEvent += ServerURLUpdated;

        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GooglePlayPurchaseCompleteAwaitingVerificationEvent;
		GoogleIABManager.billingSupportedEvent += GooglePlayBillingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += GooglePlayBillingNotSupportedEvent;
		GoogleIABManager.queryInventorySucceededEvent += GooglePlayQueryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += GooglePlayQueryInventoryFailedEvent;
		GoogleIABManager.purchaseFailedEvent += GooglePlayPurchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += GooglePlayConsumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += GooglePlayConsumePurchaseFailedEvent;

        // Call GoogleIAB.init with the base64 encoded public key from the Android Market
        GoogleIAB.init( "YOUR_GOOGLE_PLAY_PUBLIC_KEY" );

        ProcessPendingReceipts();

    }

    /// <summary>
    /// The server accepted the receipt. Single-purchase packs are applied at once with the server's
    /// restore flag. Other packs are consumed first and applied in the consume-success callback,
    /// which reports them as not restored.
    /// </summary>
    public static void GooglePlayServerVerifySucceededEvent(string storeID, bool isRestore)
    {
        var pack = FApp.IAPManager.GetPackByStoreID(storeID);
        if(pack.SinglePurchase) {
            PurchaseComplete(storeID, isRestore);
        }
        else {
            GoogleIAB.consumeProduct(storeID);
        }
    }

    public static void GooglePlayPurchaseFailedEvent(string error, int response)
    {
        GooglePlayPurchaseFailedEventInternal(error, false);
    }

    /// <summary>
    /// fromInventory is true when the failed receipt came from an inventory query, and re-querying
    /// is skipped then. A purchase-flow failure re-runs the inventory query to pick up any receipts
    /// still pending.
    /// </summary>
    public static void GooglePlayPurchaseFailedEventInternal(string error, bool fromInventory)
    {
        PurchaseCanceled(mLastPurchaseRequestID);
        if(!fromInventory) {
            ProcessPendingReceipts();
        }
    }
        
    public static void GooglePlayConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        // A consume operation has succeeded. Purchasing is complete
		string sku = purchase.productId;
		PurchaseComplete(sku, false);
    }

    public static void GooglePlayConsumePurchaseFailedEvent(string error)
    {
        // The failure callback carries no product ID, so the cancel is reported for the last
        // requested store ID.
        PurchaseCanceled(mLastPurchaseRequestID);
    }



    // BILLING

    public static void GooglePlayBillingSupportedEvent()
    {
        GooglePlayQueryInventory();
    }

    /// <summary>
    /// Asks for every pack with a non-empty store ID; the result arrives in the query success or
    /// failure callback.
    /// </summary>
    public static void GooglePlayQueryInventory()
    {
        List<string> packStoreIDList = new List<string>();
        foreach(KeyValuePair<string, FIAPPack> pair in FApp.IAPManager.Packs) {
            FIAPPack pack = pair.Value;

            if(string.IsNullOrEmpty(pack.StoreID)) {
                continue;
            }
            packStoreIDList.Add(pack.StoreID);
        }

        GoogleIAB.queryInventory(packStoreIDList.ToArray());
    }

    public static void GooglePlayBillingNotSupportedEvent(string error)
    {
    }

    /// <summary>
    /// Prices arrive only as display strings, so each numeric cost is set to 0. Each currency is
    /// the Java-side guess with "?" appended. All four lists grow together, so ProductsFetched's
    /// length check passes.
    /// </summary>
    public static void GooglePlayQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
    {
        // Can't query currency, so this might be wrong
        string currencyGuess = mAppObject.CallStatic<string>("GetCurrencyGuess") + "?";


        // apply updated product prices
        List<string> productIDList = new List<string>();
        List<string> productPriceList = new List<string>();
        List<string> currencyIDList = new List<string>();
        List<float> productPriceValueList = new List<float>();
        foreach(GoogleSkuInfo skuInfo in skuInfos) {
            if(string.IsNullOrEmpty(skuInfo.productId) || string.IsNullOrEmpty(skuInfo.price)) {
                continue;
            }
            productIDList.Add(skuInfo.productId);
            productPriceList.Add(skuInfo.price);
            productPriceValueList.Add(0);
            currencyIDList.Add(currencyGuess);
        }

        ProductsFetched(productIDList.ToArray(), productPriceList.ToArray(), currencyIDList.ToArray(), productPriceValueList.ToArray());

        // apply purchased packs
        if(purchases != null) {
            foreach(GooglePurchase purchase in purchases) {
                FIAPPack pack = FApp.IAPManager.GetPackByStoreID(purchase.productId);
                if(pack == null) {
                    continue;
                }
                // Skips packs the player already owns as non-consumables; anything else is sent
                // for verification again with fromInventory set.
                if(FApp.CurrentPlayerData.HasPurchasedNonConsumableIAP(pack.Name)) {
                    continue;
                }
                // We still need to verify and consume, just in case this wasn't acknowledged before. FComboServer will handle a double-purchase
                GooglePlayPurchaseCompleteAwaitingVerificationInternal(purchase.originalJson, purchase.signature, true);
            }
        }

        // Reported as a successful restore even when no purchase was found.
        mRestoringPurchases = false;
        RestorePurchasesComplete();
    }

    public static void GooglePlayQueryInventoryFailedEvent(string error)
    {
        mRestoringPurchases = false;

        RestorePurchasesFailed(error);
    }



    //SERVER VERIFY

    public static void GooglePlayPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        GooglePlayPurchaseCompleteAwaitingVerificationInternal(purchaseData, signature, false);
    }

    /// <summary>
    /// Sends the receipt and signature to the game server. The success callback continues purchase
    /// completion; the failure callback reports an invalid receipt and keeps fromInventory.
    /// </summary>
    public static void GooglePlayPurchaseCompleteAwaitingVerificationInternal(string purchaseData, string signature, bool fromInventory)
    {
        FComboServer.VerifyPlayReceipt(purchaseData, signature, (string storeID, bool isRestore) => { GooglePlayServerVerifySucceededEvent(storeID, isRestore); }, () => { GooglePlayPurchaseFailedEventInternal("InvalidReceipt", fromInventory); });
    }

    /// <summary>
    /// Sets the same cost text and loaded flag on every pack in the store ID map.
    /// </summary>
    public static void SetAllPricing(string name, bool loaded)
    {
        foreach(KeyValuePair<string, FIAPPack> pair in FApp.IAPManager.StoreIDMap) {
            pair.Value.ExternalCostString = name;
            pair.Value.ExternalCostLoaded = loaded;
        }
    }

    /// <summary>
    /// Test coroutine: after two seconds it completes the purchase as a first purchase, not a
    /// restore.
    /// </summary>
    public static IEnumerator MakeFakePurchase(string storeID)
    {
        yield return new WaitForSeconds(2);
        PurchaseComplete(storeID, false);
    }

    /// <summary>
    /// After two seconds, picks failure or success from FApp.Random and reports that restore
    /// result.
    /// </summary>
    public static IEnumerator FakeRestorePurchases()
    {
        yield return new WaitForSeconds(2);
        if(FApp.Random.RangeInt(0,1) == 0) {
            RestorePurchasesFailed("fake failure");
        }
        else {
            RestorePurchasesComplete();
        }
    }

    /// <summary>
    /// Only one pending purchase is remembered; a second Purchase call before the first finishes
    /// replaces it.
    /// </summary>
    protected static string mLastPurchaseRequestID = null;

    public static void Purchase(string storeID)
    {
        mLastPurchaseRequestID = storeID;

        // Each request carries a fresh random GUID string as the developer payload.
        System.Guid developerPayload = System.Guid.NewGuid();
        GoogleIAB.purchaseProduct(storeID, developerPayload.ToString());
    }

    /// <summary>
    /// Restoring is the same inventory query as at startup, with the flag marking it as a restore.
    /// </summary>
    public static void RestorePurchases()
    {
        mRestoringPurchases = true;

        GooglePlayQueryInventory();
    }

    public static bool IsNonConsumablePurchased(string storeID)
    {
        //don't allow an empty store id string
        if(string.IsNullOrEmpty(storeID)) {
            return false;
        }

        return false;
    }

    public static void ProductsFetchFailed()
    {
    }

    /// <summary>
    /// Ignored entirely if the arrays differ in length. IDs with no matching pack are skipped.
    /// PricesUpdatedEvent fires afterwards even if no pack changed.
    /// </summary>
    public static void ProductsFetched(string[] idList, string[] priceList, string[] currencyList,
        float[] priceValueList)
    {
        if(idList.Length != priceList.Length || idList.Length != currencyList.Length || idList.Length != priceValueList.Length) {
            return;
        }

        for(int i = 0; i < idList.Length; i++) {
            string id = idList[i];
            FIAPPack pack = FApp.IAPManager.GetPackByStoreID(id);

            if(pack == null) {
                continue;
            }
            pack.ExternalCostString = priceList[i];
            pack.Cost = priceValueList[i];
            pack.ExternalCostLoaded = true;
        }

        if(PricesUpdatedEvent != null) {
            PricesUpdatedEvent();
        }
    }

    public static void ApplePurchaseComplete(string storeID, int repurchase)
    {
        // Any nonzero repurchase value counts as a repurchase.
        PurchaseComplete(storeID, (repurchase == 0 ? false : true));
    }

    public static void PurchaseComplete(string storeID, bool repurchase)
    {
        FIAPPack pack = FApp.IAPManager.GetPackByStoreID(storeID);
        if(pack == null) {
            return;
        }
        // Apply's result decides the event: false is reported as a cancel for this store ID.
        bool res = pack.Apply(repurchase);

        if(res) {
            if(PurchaseCompleteEvent != null) {
                PurchaseCompleteEvent(storeID);
            }
        }
        else {
            if(PurchaseCanceledEvent != null) {
                PurchaseCanceledEvent(storeID);
            }
        }
    }

    public static void PurchaseCanceled(string storeID)
    {
        FIAPPack pack = FApp.IAPManager.GetPackByStoreID(storeID);
        if(pack == null) {
            return;
        }
        // Clears the bonus card screen's spinner for this pack with a message, only when that
        // screen is showing.
        if(FApp.HUD != null && FApp.HUD.BonusCardScreen != null && FApp.HUD.BonusCardScreen.On) {
            FApp.HUD.BonusCardScreen.ClearSpinnerForPack(pack, "Unable to complete your purchase at this time.");
        }
        if(PurchaseCanceledEvent != null) {
            PurchaseCanceledEvent(storeID);
        }
    }

    public static void RestorePurchasesComplete()
    {
        // Saves player data before notifying listeners and showing the result.
        FApp.CurrentPlayerData.Save();
        if(RestorePurchasesSucceededEvent != null) {
            RestorePurchasesSucceededEvent();
        }
        FApp.HUD.ShowRestorePurchasesResult(true);
    }

    public static void RestorePurchasesFailed(string errorString)
    {
        if(RestorePurchasesFailedEvent != null) {
            RestorePurchasesFailedEvent();
        }
        FApp.HUD.ShowRestorePurchasesResult(false);
    }


    public static void ServerURLUpdated()
    {

    }

    /// <summary>
    /// Pending receipts are picked up by running a full restore, which queries inventory.
    /// </summary>
    public static void ProcessPendingReceipts()
    {
        RestorePurchases();
    }


    /// <summary>
    /// Java class used to read a currency guess; it is created when the class's static fields are
    /// initialized.
    /// </summary>
    static AndroidJavaClass mAppObject = new AndroidJavaClass("com.dordelin.monstercrew.MonsterCrewApplication");

}
