// Stands in for Prime31's GoogleIABManager: the MonoBehaviour that raises the billing events the game listens to.
// It is created on first use (a DontDestroyOnLoad object "GoogleIABManager") and raises the answers GoogleIAB has
// queued, one frame after the call, in its Update. It keeps the purchases a test has completed until they are
// consumed; destroying the object forgets them and any pending answers. billingNotSupportedEvent and
// queryInventoryFailedEvent exist for the game's handlers but are never raised.
// CompletePurchaseForTest is not Prime31's: it is the only way to make a purchase succeed, for tests.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
    private static GoogleIABManager mInstance;

    private readonly Queue<Action<GoogleIABManager>> mPending = new Queue<Action<GoogleIABManager>>();
    private readonly List<GooglePurchase> mOwned = new List<GooglePurchase>();

    public static event Action billingSupportedEvent;
#pragma warning disable CS0067 // never raised: billing is always supported and inventory queries succeed
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore CS0067
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    /// <summary>
    /// For tests only: the store completes this purchase (the user paid). It becomes owned until consumed and
    /// purchaseCompleteAwaitingVerificationEvent is raised at once with its original JSON and signature.
    /// </summary>
    public static void CompletePurchaseForTest(GooglePurchase purchase)
    {
        GetInstance().mOwned.Add(purchase);
        if (purchaseCompleteAwaitingVerificationEvent != null)
        {
            purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
        }
    }

    internal static void Post(Action<GoogleIABManager> answer)
    {
        GetInstance().mPending.Enqueue(answer);
    }

    private static GoogleIABManager GetInstance()
    {
        if (mInstance == null)
        {
            GameObject go = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(go);
            mInstance = go.AddComponent<GoogleIABManager>();
        }
        return mInstance;
    }

    private void Update()
    {
        // answers queued while these run wait for the next frame
        for (int count = mPending.Count; count > 0; count--)
        {
            mPending.Dequeue()(this);
        }
    }

    internal void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal void RaiseQueryInventorySucceeded()
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(new List<GooglePurchase>(mOwned), new List<GoogleSkuInfo>());
        }
    }

    internal void RaisePurchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error, response);
        }
    }

    internal void Consume(string sku)
    {
        GooglePurchase purchase = mOwned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            if (consumePurchaseFailedEvent != null)
            {
                consumePurchaseFailedEvent("Item not owned: " + sku);
            }
            return;
        }
        mOwned.Remove(purchase);
        if (consumePurchaseSucceededEvent != null)
        {
            consumePurchaseSucceededEvent(purchase);
        }
    }
}
