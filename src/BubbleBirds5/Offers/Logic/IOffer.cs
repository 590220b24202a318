/*
 * Offer contract: Init builds it from an id and JSON params, and SetData applies saved OfferData.
 * It exposes its state, a UI type, a timer, and the shop item ids to add or remove.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Profile;

namespace BubbleBirds5.Offers.Logic {
    public interface IOffer {
        string ID { get; }
        OfferState State { get; }
        Type TypeUI { get; }
        ITemporaryItem Timer { get; }

        List<string> IdAddShopItems { get; }
        List<string> IdRemoveShopItems { get; }

        bool IsAvaliable { get; }

        void Init(string id, JSONObject objOfferParams);
        void SetData(OfferData data);

        void StartOffer();

        OfferData CreateEmptyData(string id);
    }
}
