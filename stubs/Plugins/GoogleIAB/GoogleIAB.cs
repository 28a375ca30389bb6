// Stands in for Prime31's GoogleIAB (Google Play In-App Billing plugin): the calls the game makes to the store.
// There is no store: billing answers as for a user who pays nothing. Each call's answer is raised by
// GoogleIABManager on the next frame, as the device's answer would arrive later:
// init -> billingSupportedEvent; queryInventory -> queryInventorySucceededEvent with no purchases and no product
// details (prices); purchaseProduct -> purchaseFailedEvent, cancelled by the user (response 1);
// consumeProduct -> consumePurchaseFailedEvent, as nothing is owned. No purchase ever succeeds.
// The public key is not checked; there are no subscriptions or other Prime31 calls.
public static class GoogleIAB
{
    public static void init(string publicKey)
    {
        GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
    }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.Post(GoogleIABManager.RaiseQueryInventorySucceeded);
    }

    public static void purchaseProduct(string sku, string developerPayload)
    {
        GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed("User canceled.", 1));
    }

    public static void consumeProduct(string sku)
    {
        GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
    }
}
