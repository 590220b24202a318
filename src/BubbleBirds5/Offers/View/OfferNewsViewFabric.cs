/*
 * Loads every OfferNewsItemBase prefab under the Resources folder "OfferNews" once in Initialize.
 * CreateViewOffer clones, under the given anchor, the first prefab whose concrete component type
 * equals offer.TypeUI, or returns null when none matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Offers.View
{
    public class OfferNewsViewFabric : MonoBehaviour, IOfferNewsViewFabric
    {
        List<OfferNewsItemBase> _refAllItemNews = new List<OfferNewsItemBase>();

        public void Initialize()
        {
            _refAllItemNews.AddRange(Resources.LoadAll<OfferNewsItemBase>("OfferNews"));
        }

        public IOfferItemNews CreateViewOffer(Logic.IOffer offer, Transform anchorPoint)
        {
            // Exact type equality: a prefab whose class derives from TypeUI does not match.
            var reOffer = _refAllItemNews.Find(x => x.GetType().Equals(offer.TypeUI));

            if (reOffer != null)
            {
                var go = Instantiate(reOffer.gameObject, anchorPoint);
                if (go != null)
                {
                    return go.GetComponent<IOfferItemNews>();
                }
            }

            return null;
        }
    }
}
