// Stand-in for Unity IAP's UnityPurchasing: initialisation answers OnInitialized at once with the products the game configured.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.LogFormat("[IAP stand-in] Initialize with {0} products", builder.products.Count);
            var products = builder.products.Select(definition => new Product(definition, new ProductMetadata(definition.id)));
            var controller = new StandInStoreController(listener, new ProductCollection(products.ToArray()));
            listener.OnInitialized(controller, new StandInExtensionProvider());
        }
    }
}
