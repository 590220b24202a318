/*
 * Records one shop purchase entry made of an Id, the shop item, a time and a description. Create
 * makes new entries with a fresh Id, and Parse and ToJSON convert to and from JSON under the keys
 * ID, Item, Time and Desc. Equals, GetHashCode and Clone all work on those four fields.
 */
using System;
using System.Globalization; 
using Boomlagoon.JSON;

namespace CalveVel.Model.Shop
{
	public class Transaction
	{
		public string ID { get; private set; }

		public ShopItemBase ShopItem { get; private set; }

		public DateTime DateTime { get; private set; }

		public string Description { get; private set; }

	    /// <summary>
	    /// Private, so instances come only from Create, Parse or Clone.
	    /// </summary>
	    private Transaction()
	    {
	        
	    }

	    public static Transaction Create(ShopItemBase shopItem, DateTime dateTime, string desc)
        {
            var transaction = new Transaction();

            // The "N" format gives 32 hex digits without hyphens.
            transaction.ID = Guid.NewGuid().ToString("N");
            transaction.ShopItem = shopItem;
            transaction.DateTime = dateTime;
            transaction.Description = desc;

            return transaction;
        }

        public static Transaction Parse(string str)
        {
            var json = JSONObject.Parse(str);
            return Parse(json);
        }

        public static Transaction Parse(JSONObject obj)
        {
            var transaction = new Transaction();

            transaction.ID = obj.GetString("ID");
            transaction.ShopItem = ShopItemBase.Parse(obj.GetObject("Item"));
            // The invariant culture makes parsing independent of the device locale. A time ending
            // in Z, as ToJSON writes it, is read as UTC and returned converted to local time.
            transaction.DateTime = DateTime.Parse(obj.GetString("Time"), DateTimeFormatInfo.InvariantInfo);
            transaction.Description = obj.GetString("Desc");

            return transaction;
        }

        public JSONObject ToJSON()
        {
			var json = new JSONObject();

            json.Add("ID", ID);
            json.Add("Item", ShopItem.ToJSON());
		    // The "u" pattern writes a sortable time with a trailing Z but does not convert the
		    // value to UTC first.
		    json.Add("Time", DateTime.ToString("u", DateTimeFormatInfo.InvariantInfo));
            json.Add("Desc", Description);

			return json;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Transaction;
            if (other == null)
                return false;

            return Equals(other);
        }

        protected bool Equals(Transaction other)
        {
            // DateTime.Equals compares ticks only, not Kind; ShopItem equality is left to the
            // item's own Equals.
            return string.Equals(ID, other.ID) && object.Equals(ShopItem, other.ShopItem) && DateTime.Equals(other.DateTime) && string.Equals(Description, other.Description);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is mixed in by multiply-then-XOR, and unchecked lets the
                // multiplication wrap instead of throwing.
                int hashCode = (ID != null ? ID.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ShopItem != null ? ShopItem.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ DateTime.GetHashCode();
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Keeps the same ID and clones the item, so the copy stands for the same transaction.
        /// </summary>
        public Transaction Clone()
        {
            var transaction = new Transaction();

            transaction.ID = ID;
            transaction.ShopItem = ShopItem.Clone();
            transaction.DateTime = DateTime;
            transaction.Description = Description;

            return transaction;
        }
    }
}
