using UnityEngine;
using UnityEngine.UI;
using CalveVel.Common.Model.Purchaser;

namespace CalveVel.Model.Shop
{
    /// <summary>
    /// Normal is 0, the default value.
    /// </summary>
    public enum ShopItemGroupId
    {
        Normal,
        Common,
        Offer
    }
}
