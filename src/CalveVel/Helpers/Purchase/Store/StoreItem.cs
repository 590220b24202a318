/*
 * Holds one store product's ID and type, plus its listing: title, description, currency, display
 * price, numeric price and availability. The constructors fill different subsets. The two-argument
 * one sets only ID and Type and leaves the rest null, zero or false until UpdateDefinition fills
 * them. All setters are private, so after construction only UpdateDefinition changes the listing,
 * and ID and Type stay as built.
 */
using System;

namespace CalveVel.Helpers.Purchase.Store
{
    public class StoreItem
    {
        /// <summary>
        /// This overload leaves NumericPrice at 0. Use the other overload or UpdateDefinition when
        /// the price is needed as a number.
        /// </summary>
        public StoreItem(string id, string title, string description, string currencyCode, string price, StoreItemType type, bool availableToPurchase)
        {
            ID = id;
            Title = title;
            Description = description;
            CurrencyCode = currencyCode;
            Price = price;
            Type = type;
            AvailableToPurchase = availableToPurchase;
        }

        public StoreItem(string id, string title, string description, string currencyCode, string price, decimal numericPrice, StoreItemType type, bool availableToPurchase)
        {
            ID = id;
            Title = title;
            Description = description;
            CurrencyCode = currencyCode;
            Price = price;
            NumericPrice = numericPrice;
            Type = type;
            AvailableToPurchase = availableToPurchase;
        }


        /// <summary>
        /// Use this form when only the ID and type are known, before any store details arrive.
        /// </summary>
        public StoreItem(string id, StoreItemType type)
        {
            ID = id;
            Type = type;
        }

        public string ID
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public string CurrencyCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Display text kept apart from NumericPrice. Nothing here keeps the two in step; callers
        /// must pass matching values.
        /// </summary>
        public string Price
        {
            get;
            private set;
        }

        public decimal NumericPrice
        {
            get;
            private set;
        }

        public StoreItemType Type
        {
            get;
            private set;
        }

        public bool AvailableToPurchase
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaces every listing field together, availability included; ID and Type are left
        /// untouched.
        /// </summary>
        public void UpdateDefinition(string title, string description, string currencyCode, string price, bool availableToPurchase, decimal numericPrice)
        {
            Title = title;
            Description = description;
            CurrencyCode = currencyCode;
            Price = price;
            AvailableToPurchase = availableToPurchase;
            NumericPrice = numericPrice;
        }
    }
}
