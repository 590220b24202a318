/*
 * Groups of shop items: normal, common and offer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalveVel.Model.Shop
{
    public enum ShopItemGroupId
    {
        Normal,
        Common,
        Offer
    }
}
