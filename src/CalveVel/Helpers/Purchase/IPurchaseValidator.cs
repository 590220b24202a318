/*
 * Validate returns nothing, so the result reaches the caller only through the Product and
 * StoreValidationType callback given to Init.
 */
using System;
using UnityEngine.Purchasing;
using CalveVel.Helpers.Purchase.Store;

namespace CalveVel.Helpers.Purchase
{
    public interface IPurchaseValidator
    {
        void Init(Action<Product, StoreValidationType> callback);
        void Validate(Product purchasedProduct);
    }
}
