/*
 * Wraps a reward and its ShopItemInfo as one purchasable item that round-trips through JSON.
 * ToJSON writes the concrete class name under Type, and Parse uses that name to create the same
 * class before filling it through Init. Equality, hashing and cloning all work on the Reward and
 * ShopItemInfo pair. Id, the analytics key and the SKU all read ShopItemInfo.ID, so ShopItemInfo
 * must be set before any of them is used.
 */
using System;
using Boomlagoon.JSON;
using JetBrains.Annotations;
using CalveVel.Model.Rewards;

namespace CalveVel.Model.Shop
{
    public class ShopItemBase : IShopItem
    {
        public IReward Reward { get; private set; }
        public ShopItemInfo ShopItemInfo { get; set; }
        // есть ли скидка на данный предмет
        public bool IsSales { get; set; }
        public float DiscontPercent { get; private set; }
        public string KeyForAnalytics
        {
            get { return ShopItemInfo.ID; }
        }

        public string Id
        {
            get { return ShopItemInfo.ID; }
        }
        
        /// <summary>
        /// Untyped slot filled by callers; the shop factory stores an offer's timer here when it
        /// places an offer item.
        /// </summary>
        public object DataObj
        {
            get;
            set;
        }

        private string PostFixSku
        {
            get { return "v2"; }
        }

        private const string KEY_TYPE = "Type";
        private const string KEY_REWARD = "Reward";
        private const string KEY_INFO = "Info";
        private const string KEY_SALES = "Sales";
        
        public static ShopItemBase Create([NotNull] IReward reward, [NotNull] ShopItemInfo info)
        {
            var itemShop = new ShopItemBase {Reward = reward, ShopItemInfo = info };
            return itemShop;
        }
        
        public static ShopItemBase Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        public static ShopItemBase Parse(JSONObject obj)
        {
            // The name is the FullName written by ToJSON. Type.GetType resolves a name without
            // assembly qualification only from the calling assembly and mscorlib. An unresolved
            // name, or a type that is not a ShopItemBase, ends in the exception below.
            var type = Type.GetType(obj.GetString(KEY_TYPE));
            if (type != null)
            {
                var item = Activator.CreateInstance(type) as ShopItemBase;
                if (item != null)
                {
                    item.Init(obj);
                    return item;
                }
            }
            throw new ArgumentException("Cannot parse string. ShopItem is not found.");
        }

        /// <summary>
        /// Example: an ID of pack1 gives the fixed prefix followed by pack1v2.
        /// </summary>
        public string GetSKU()
        {
            // пока добавляем версионность так
            return string.Format("com.melteria.{0}{1}",ShopItemInfo.ID, PostFixSku);
        }

        public void Init(string str)
        {
            Init(JSONObject.Parse(str));
        }

        /// <summary>
        /// Each key is optional; an absent key keeps the current value, so this can update an
        /// existing item in part.
        /// </summary>
        public void Init(JSONObject obj)
        {
            if (obj.ContainsKey(KEY_REWARD))
            {
                Reward = RewardBase.Parse(obj.GetObject(KEY_REWARD));
            }
            if(obj.ContainsKey(KEY_INFO))
            {
                ShopItemInfo = ShopItemInfo.Parse(obj.GetObject(KEY_INFO));
            }
            if(obj.ContainsKey(KEY_SALES))
            {
                IsSales = obj.GetBoolean(KEY_SALES);
            }
        }

        public JSONObject ToJSON()
        {
            var obj = new JSONObject();
            obj.Add(KEY_TYPE, GetType().FullName);
            obj.Add(KEY_REWARD, Reward.ToJSON());
            obj.Add(KEY_INFO, ShopItemInfo.ToJSON());
            obj.Add(KEY_SALES, IsSales);
            return obj;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ShopItemBase;
            if (other == null)
            {
                return false;
            }
            // other is typed ShopItemBase here, so overload resolution picks the protected
            // overload rather than this method.
            return Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked{
                // Multiplying by 397 before the XOR keeps swapped values from hashing alike;
                // unchecked lets the product wrap instead of throwing.
                return ((Reward == null ? 0 : Reward.GetHashCode()) * 397) ^ (ShopItemInfo == null ? 0 : ShopItemInfo.GetHashCode());
            }
        }

        public virtual ShopItemBase Clone()
        {
            // Creates the runtime subclass and gives it clones of Reward and ShopItemInfo, so the
            // copy shares neither; IsSales and DataObj stay at their defaults.
            var item = Activator.CreateInstance(GetType()) as ShopItemBase;
            if (item != null)
            {
                item.Reward = Reward.Clone();
                item.ShopItemInfo = ShopItemInfo.Clone();
                return item;
            }
            return null;
        }

        
        protected bool Equals(ShopItemBase other)
        {
            // The static object.Equals treats two nulls as equal and otherwise calls the first
            // value's Equals.
            return Equals(Reward, other.Reward) && Equals(ShopItemInfo, other.ShopItemInfo);
        }
    }
}
