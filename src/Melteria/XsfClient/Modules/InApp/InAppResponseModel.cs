/*
 * Reads the in-app answer, a JSON array of products, into an array of InApp records in the same
 * order. Each product's string fields are unwrapped from their quotes, and its price is parsed as
 * a float. Its "types" array becomes InAppType pairs, each a type string and an integer value.
 */
using System.Globalization;
using System.Linq;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules.InApp
{
    public class InAppResponseModel : XsfAnswerModel
    {
        public InAppResponseModel() { }
        public InApp[] InApps { get; set; }

        protected override void InitFromJson(Extensions.JSONObject.JSONObject json)
        {
            // ToArray runs the whole projection before the assignment, so a product whose price or
            // type value does not parse makes the call throw, and InApps keeps its earlier value.
            InApps = json.list.Select(inapp =>
            {
                string currencytype = inapp["currency_type"].ToString().Trim('"');
                string desc = inapp["desc"].ToString().Trim('"');
                string window = inapp["window"].ToString().Trim('"');
                string name = inapp["name"].ToString().Trim('"');
                string sku = inapp["sku"].ToString().Trim('"');
                // The price is parsed with the invariant culture, so "1.99" reads the same on
                // every device locale.
                float price = float.Parse(inapp["price"].ToString().Trim('"'), CultureInfo.InvariantCulture);

                // Each entry gives a name and an integer, e.g. {"type": "gems", "value": "100"}
                // becomes InAppType("gems", 100); the value uses the current culture, which reads
                // plain digits the same on every locale.
                var types = inapp["types"].list.Select(type =>
                {
                    string typestring = type["type"].ToString().Trim('"');
                    int value = int.Parse(type["value"].ToString().Trim('"'));
                    var inappType = new InApp.InAppType(typestring, value);
                    return inappType;
                }).ToArray();

                return new InApp(currencytype, desc, window, name, sku, price, types);
            }).ToArray();
        }

        /// <summary>
        /// One product per array element; every property is set only through the constructor.
        /// </summary>
        public class InApp {
            public InApp(string currencyType, string description, string window, string name, string sku, float price, InAppType[] types)
            {
                CurrencyType = currencyType;
                Description = description;
                Window = window;
                Name = name;
                Sku = sku;
                Price = price;
                Types = types;
            }
            public string Sku { get; private set; }
            public string Name { get; private set; }
            public float Price { get; private set; }
            public string Window { get; private set; }
            public string CurrencyType { get; private set; }
            public string Description { get; private set; }
            public InAppType[] Types { get; private set; }

            public class InAppType
            {
                public InAppType(string type, int value)
                {
                    Type = type;
                    Value = value;
                }
                public string Type { get; private set; }
                public int Value { get; private set; }
            }
        }
    }
}
