// Stands in for Prime31's GooglePurchase: a completed Google Play purchase (product, receipt JSON, signature).
// Only tests create one (see GoogleIABManager.CompletePurchaseForTest); it has no order id, state or token.
public class GooglePurchase
{
    public GooglePurchase(string productId, string originalJson, string signature)
    {
        this.productId = productId;
        this.originalJson = originalJson;
        this.signature = signature;
    }

    public string productId { get; private set; }

    public string originalJson { get; private set; }

    public string signature { get; private set; }
}
