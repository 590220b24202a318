// Stand-in for Unity IAP's product types: a product's definition, its store metadata with a plain price, and the receipt of a purchase.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }

        public ProductType type { get; private set; }
    }

    /// <summary>
    /// Every product is priced 0.99 USD and named by its id.
    /// </summary>
    public class ProductMetadata
    {
        internal ProductMetadata(string id)
        {
            localizedTitle = id;
            localizedDescription = id;
            isoCurrencyCode = "USD";
            localizedPrice = 0.99m;
            localizedPriceString = "$0.99";
        }

        public string localizedTitle { get; private set; }

        public string localizedDescription { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata, string transactionID = null, string receipt = null)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.transactionID = transactionID;
            this.receipt = receipt;
            // Every product can be bought here; in Unity IAP, availableToPurchase is false for a
            // product the store did not return.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }

        public string transactionID { get; private set; }

        public string receipt { get; private set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    /// <summary>
    /// Unity IAP's enum has more reasons placed between these, so these members' numeric values
    /// differ from the real ones.
    /// </summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }
}
