/*
 * Fills a product-to-count dictionary from the response's products_counts object.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Payable
{
    public class PayableResponseModel : ResponseModel
    {
        public PayableResponseModel()
        {
            Purchases = new Dictionary<string, int>();
        }
        
        public Dictionary<string, int> Purchases { get; private set; }

        /// <summary>
        /// Converts products_counts into key-value text and parses each value as an integer. For
        /// example, an entry gems with value "3" becomes Purchases["gems"] = 3. A value that is not
        /// an integer makes int.Parse throw, and a product id already present in Purchases makes
        /// Add throw.
        /// </summary>
        protected override void InitFromJson(JSONObject json)
        {
            var purchasesJson = json[Strings.PRODUCTS_COUNTS_KEY];
            
            var keyValue = purchasesJson.ToDictionary();
            foreach (var kv in keyValue)
            {
                var productId = kv.Key;
                var count = int.Parse(kv.Value);
                Purchases.Add(productId, count);
            }
        }
    }
}
