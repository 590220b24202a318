/*
 * Enums for store items, request kinds, outcomes and validation. Every enum except StoreItemType
 * starts with Undefined at zero, so an unset field reads as Undefined rather than as a real state.
 */
using UnityEngine.Purchasing;
using CalveVel.Helpers;

namespace CalveVel.Helpers.Purchase.Store
{
    public enum StoreItemType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum StoreRequestType
    {
        Undefined,
        BuyItem,
        GetItem,
        GetItems,
        FetchItems,
        RestoreItems,
        Init,
    }

    public enum StoreRequestStatus
    {
        Undefined,
        Success,
        Error,
    }

    public enum StoreValidationType
    {
        Undefined,
        Validated,
        NotValidated,
    }
}
