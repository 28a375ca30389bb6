// Stands in for Prime31's GoogleIABManager: the MonoBehaviour that raises the billing events the game listens to.
// It is created on first use (a DontDestroyOnLoad object "GoogleIABManager") and raises the answers GoogleIAB has
// queued, one frame after the call, in its Update; destroying the object forgets any pending answers.
// billingNotSupportedEvent, queryInventoryFailedEvent, purchaseCompleteAwaitingVerificationEvent and
// consumePurchaseSucceededEvent exist for the game's handlers but are never raised: nothing is ever bought.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
    private static GoogleIABManager mInstance;

    private readonly Queue<Action> mPending = new Queue<Action>();

    public static event Action billingSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<string> consumePurchaseFailedEvent;
#pragma warning disable CS0067 // never raised: billing is supported, inventory queries succeed, nothing is bought
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
#pragma warning restore CS0067

    internal static void Post(Action answer)
    {
        if (mInstance == null)
        {
            GameObject go = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(go);
            mInstance = go.AddComponent<GoogleIABManager>();
        }
        mInstance.mPending.Enqueue(answer);
    }

    private void Update()
    {
        // answers queued while these run wait for the next frame
        for (int count = mPending.Count; count > 0; count--)
        {
            mPending.Dequeue()();
        }
    }

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal static void RaiseQueryInventorySucceeded()
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
        }
    }

    internal static void RaisePurchaseFailed(string error, int response)
    {
        if (purchaseFailedEvent != null)
        {
            purchaseFailedEvent(error, response);
        }
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        if (consumePurchaseFailedEvent != null)
        {
            consumePurchaseFailedEvent(error);
        }
    }
}
