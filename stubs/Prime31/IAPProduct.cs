// Stands in for Prime31's in-app billing plug-in: a store product.
namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public string price;
        public string currencyCode;
    }
}
