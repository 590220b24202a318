/*
 * Factory that builds an offer view under a given Transform anchor.
 */
using BubbleBirds5.Offers.Logic;
using UnityEngine;

namespace BubbleBirds5.Offers.View {
    public interface IOfferNewsViewFabric {
        void Initialize();
        IOfferItemNews CreateViewOffer(IOffer offer, Transform anchorPoint);
    }
}
