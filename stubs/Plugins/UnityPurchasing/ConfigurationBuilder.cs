// Stand-in for Unity IAP's ConfigurationBuilder and StandardPurchasingModule: hold the products the game configures, and the test switch that makes the next purchase paid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private ConfigurationBuilder()
        {
            products = new List<ProductDefinition>();
        }

        public List<ProductDefinition> products { get; private set; }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class StandardPurchasingModule
    {
        private static bool _nextPurchasePaid;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        /// <summary>
        /// Test hook: when set, the next purchase answers ProcessPurchase with a receipt instead of
        /// failing unpaid. It applies to one purchase only.
        /// </summary>
        public static void TestSetNextPurchasePaid(bool paid)
        {
            _nextPurchasePaid = paid;
        }

        internal static bool TakeNextPurchasePaid()
        {
            var paid = _nextPurchasePaid;
            _nextPurchasePaid = false;
            return paid;
        }
    }
}
