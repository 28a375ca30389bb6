// Stands in for Prime31's GoogleSkuInfo: a store product's details (id and localised price).
// The billing stand-in never returns product details, so none is ever made; it has no title,
// description or type.
public class GoogleSkuInfo
{
    public string productId { get; private set; }

    public string price { get; private set; }
}
