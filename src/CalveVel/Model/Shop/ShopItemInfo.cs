/*
 * Holds one shop entry's id, prices, currency, discount, ordering and slot size. Parse builds it
 * from JSON config, Create builds it from a store listing, and Refresh later overwrites it with
 * store prices. Both builders pick CurrencyFromPrice from Currency, then CurrencyCode, then the
 * currency parsed out of the price string, and PriceUI pairs that currency with Cost. Descriptions
 * are not stored; they are looked up through localization by ID each time, and Equals, GetHashCode
 * and ToJSON all use that looked-up text.
 */
using System;
using Boomlagoon.JSON;
using I2.Loc;
using JetBrains.Annotations;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Purchase.Store;

namespace CalveVel.Model.Shop
{
    public class ShopItemInfo
    {
        private const string KEY_TYPE_VIEW = "typeView";
        private const string KEY_ID = "id";
        private const string KEY_CURRENCY = "currency";
        private const string KEY_CURRENCY_CODE = "currencyCode";
        private const string KEY_PRICE = "price";
        private const string KEY_COST = "cost";
        private const string KEY_DESCRIPTION = "description";
        private const string KEY_DISCOUNTPERCENT = "discountPercent";
        private const string KEY_SORT_ORDER = "sortOrder";
        private const string KEY_SIZE_PLACE = "sizePlace";
       
        private float _saveMoney = -1f;
        private string _price;
        /// <summary>
        /// -1 means no discount; SaveMoney treats values of 0 and up as the fraction taken off the
        /// old price.
        /// </summary>
        private float _discountPercent = -1f;
        private int _sortOrder;
        /// <summary>
        /// Defaults to one slot when the JSON gives no sizePlace; the shop factory sums these
        /// against the tab's capacity.
        /// </summary>
        private int _sizePlace = 1;

        public string ID { get; private set; }
        public string Currency { get; set; }
        public string CurrencyCode { get; set; }
        public float Cost { get; set; }
        public float CostDollars { get; set; }
        public string CurrencyFromPrice { get; set; }
        public Type TypeView { get;  set; }
        public int SortOrder
        {
            get { return _sortOrder; }
            private set { _sortOrder = value; }
        }
        public int SizePlace
        {
            get { return _sizePlace; }
            private set { _sizePlace = value; }
        }
        
        public float DiscountPercent
        {
            get { return _discountPercent; }
            private set
            {
                _discountPercent = value;
            }
        }
        
        /// <summary>
        /// Example: Cost 3.99 with DiscountPercent 0.5 gives an old price of 7.98 and a saving of
        /// 3.99, rounded to 4. With no discount, the result is 0.
        /// </summary>
        public float SaveMoney
        {
            get
            {
                if (DiscountPercent >= 0)
                {
                    var oldPrice = Cost / (1 - DiscountPercent);
                    return Mathf.RoundToInt(oldPrice - Cost);    
                }
                return 0;
            }
        }

        public string PriceUI
        {
            get
            {
                // Cost uses default float formatting, so a cost of 4.99 with USD reads 4.99 USD.
                return string.Format("{0} {1}", Cost, CurrencyFromPrice);
            }
        }
        
        public string PriceShop
        {
            get { 
                return _price;
            }
            set
            {
                _price = value;
            }
        }
        
        public string ShortDescription
        {
            // The localization key is built from ID. A null lookup falls back to the full
            // description, which in turn falls back to an empty string.
            get { return ScriptLocalization.Get(string.Format("Shop/{0}_shortDesc", ID)) ?? Description; }
        }

        public string Description
        {
            get { return ScriptLocalization.Get(string.Format("Shop/{0}_desc", ID)) ?? string.Empty; }
        }

        public static ShopItemInfo Parse(JSONObject obj)
        {
            var info = new ShopItemInfo();
            // Every key is optional. Any exception is logged and the partly filled info is still
            // returned, keeping the fields read before the failure.
            try
            {
                if (obj.ContainsKey(KEY_ID))
                {
                    info.ID = obj.GetString(KEY_ID);
                }
                if (obj.ContainsKey(KEY_CURRENCY))
                {
                    info.Currency = obj.GetString(KEY_CURRENCY);
                }

                if (obj.ContainsKey(KEY_CURRENCY_CODE))
                {
                    info.CurrencyCode = obj.GetString(KEY_CURRENCY_CODE);
                }

                if (obj.ContainsKey(KEY_TYPE_VIEW))
                {
                    var typeStr = obj.GetString(KEY_TYPE_VIEW);
                    info.TypeView = Type.GetType(typeStr);
                    if (info.TypeView == null)
                    {
                        Debug.LogErrorFormat("Error type ItemInfo: {0}", typeStr);
                    }
                }

                if (obj.ContainsKey(KEY_PRICE))
                {
                    info.PriceShop = obj.GetString(KEY_PRICE);
                }
                
                // Currency wins over CurrencyCode, and the currency parsed from the price string
                // is used only when both are empty. This runs before Cost so that the
                // negative-cost branch below can override it.
                info.CurrencyFromPrice = string.IsNullOrEmpty(info.Currency) ? 
                    (string.IsNullOrEmpty(info.CurrencyCode) ? ShopManager.ParseCurrency(info.PriceShop) : info.CurrencyCode) 
                    : info.Currency;

                if (obj.ContainsKey(KEY_COST))
                {
                    // GetNumber returns a double; the casts here and below narrow it, and the int
                    // casts drop the fraction, so 2.7 becomes 2.
                    info.Cost = (float)obj.GetNumber(KEY_COST);
                    info.CostDollars = info.Cost;
                }
                else
                {
                    // Without a cost key, the number is parsed from the price string. A negative
                    // result falls back to CostDollars, which is still 0 at this point on a new
                    // instance, and the currency becomes $.
                    info.Cost = ShopManager.ParseCost(info.PriceShop);
                    if (info.Cost < 0)
                    {
                        info.Cost = info.CostDollars;
                        info.CurrencyFromPrice = "$";
                    }
                }
                if (obj.ContainsKey(KEY_DISCOUNTPERCENT))
                {
                    info.DiscountPercent = (float) obj.GetNumber(KEY_DISCOUNTPERCENT);
                }

                if (obj.ContainsKey(KEY_SORT_ORDER))
                {
                    info.SortOrder = (int) obj.GetNumber(KEY_SORT_ORDER);
                }

                if (obj.ContainsKey(KEY_SIZE_PLACE))
                {
                    info.SizePlace = (int) obj.GetNumber(KEY_SIZE_PLACE);
                }
                
             }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Error parse shop item {0}!!!!!!!", e);
            }
            return info;
        }
        
        public static ShopItemInfo Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }
        
        public static ShopItemInfo Create(StoreItem item)
        {
            // Currency and CurrencyCode both take the store's currency code; CostDollars is not
            // set and stays 0.
            var info = new ShopItemInfo {ID = item.ID, Currency = item.CurrencyCode, PriceShop = item.Price, Cost = (float) item.NumericPrice, CurrencyCode = item.CurrencyCode };
            // Same precedence as Parse, with USD as the last fallback when the price string is
            // empty as well.
            info.CurrencyFromPrice = string.IsNullOrEmpty(info.Currency) ? (string.IsNullOrEmpty(info.CurrencyCode) ? (string.IsNullOrEmpty(info.PriceShop) ? "USD" : ShopManager.ParseCurrency(info.PriceShop)) : info.CurrencyCode) : info.Currency;
            return info;
        }

        /// <summary>
        /// Writes only id, currency, currencyCode, cost and the localized description. Parsing the
        /// result back takes the cost branch, so CostDollars equals cost, while price, discount,
        /// sort order, size and view type stay at their defaults.
        /// </summary>
        public JSONObject ToJSON()
        {
            var obj = new JSONObject();
            obj.Add(KEY_ID, ID);
            obj.Add(KEY_CURRENCY, Currency);
            obj.Add(KEY_CURRENCY_CODE, CurrencyCode);
            obj.Add(KEY_COST, Cost);
            obj.Add(KEY_DESCRIPTION, Description);

            return obj;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ShopItemInfo;
            if (other == null) {
                return false;
            }
            return Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked{
                var hasCode = ID == null ? 0 : ID.GetHashCode();
                hasCode = (hasCode * 397) ^ (Currency == null ? 0 : Currency.GetHashCode());
                // Uses the same fields as Equals.
                hasCode = (hasCode * 397) ^ (PriceShop == null ? 0 : PriceShop.GetHashCode());
                hasCode = (hasCode * 397) ^ (Description == null ? 0 : Description.GetHashCode());
                return hasCode;
            }
        }

        public ShopItemInfo Clone()
        {
            // Copies the identity, price strings, costs, discount, sort order, size and view type.
            var info = new ShopItemInfo{ID = ID, Currency = Currency, CurrencyCode = CurrencyCode, PriceShop = PriceShop,
                Cost = Cost, CostDollars = CostDollars, CurrencyFromPrice = CurrencyFromPrice, DiscountPercent = DiscountPercent,
                SortOrder = SortOrder, SizePlace = SizePlace, TypeView = TypeView};
            return info;
        }

        /// <summary>
        /// данные с сервера перетирают сохраненные данные
        /// </summary>
        public void Refresh(ShopItemInfo infoFromStore)
        {
            // A null argument leaves everything unchanged. Only cost and currency fields are
            // overwritten; ID, CostDollars, discount, sort order, size and view type keep their
            // values.
            if (infoFromStore != null)
            {
                Cost = infoFromStore.Cost;
                PriceShop = infoFromStore.PriceShop;
                Currency = infoFromStore.Currency;
                CurrencyCode = infoFromStore.CurrencyCode;
                CurrencyFromPrice = infoFromStore.CurrencyFromPrice;   
            }
        }

        protected bool Equals(ShopItemInfo other) {
            // Cost, CurrencyCode, discount, sort order and size are not compared, so infos that
            // differ only in those fields are equal.
            return string.Equals (ID, other.ID) && string.Equals (Currency, other.Currency) 
                    && string.Equals (PriceShop, other.PriceShop) && string.Equals (Description, other.Description);
        }
    }
}
