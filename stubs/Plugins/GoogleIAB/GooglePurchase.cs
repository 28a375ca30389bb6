// Stands in for Prime31's GooglePurchase: a completed Google Play purchase (product, receipt JSON, signature), the
// type of the game's billing handlers. The billing stand-in completes no purchase, so none is ever made; it has
// no order id, state or token.
public class GooglePurchase
{
    public string productId { get; private set; }

    public string originalJson { get; private set; }

    public string signature { get; private set; }
}
