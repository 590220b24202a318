/*
 * Offer view contract: it is initialized with an IOffer, given a buy callback that receives an
 * IShopItem, then toggled active or destroyed.
 */
using System;
using BubbleBirds5.Offers.Logic;
using UnityEngine;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Offers.View {
    public interface IOfferItemNews {
        void Initialize(IOffer offer);

        void SetBuyCallback(Action<IShopItem> callback);
        void OnActive();
        void OnDeactive();
        void Destroy();
    }
}
