// Stand-in for Unity's in-app purchasing (billing, not rebuilt): the store sets up the products it is
// given and answers unpaid: it completes no purchase and has no price list of its own.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id;
    }

    public class ProductMetadata
    {
        public string isoCurrencyCode = "USD";
        public decimal localizedPrice;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public static class UnityPurchasing
    {
        public static List<Product> Initialize(List<string> productIds)
        {
            return productIds.ConvertAll(id => new Product { definition = new ProductDefinition { id = id } });
        }
    }
}
