/*
 * Holds offers. Initialize signals it has finished through a callback, and offers can then be
 * fetched by id, by type, or as the active list.
 */
using System;
using System.Collections.Generic;

namespace BubbleBirds5.Offers.Logic {
    public interface IOffersController {
        void Initialize(Action onComplete);

        IOffer GetOffer(string id);
        T GetOfferByType<T>() where T : IOffer;
        List<IOffer> GetActiveOffers();

        bool IsExistAvaliableOffers();
        bool IsExistActiveOffers();
        bool IsAvaliableOffer(string id);
    }
}
