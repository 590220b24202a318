/*
 * Collects limited offers in a profile array named "limitedoffers" and mirrors them in a
 * dictionary keyed by offer Id. The constructor pre-creates one offer for each id in
 * LimitedOfferProfileComponent.LimitedOfferIds. The AddComponent and RemoveComponent overrides
 * keep the dictionary in step with the base array. Clone first empties the copy's pre-created
 * offers and then adds clones of this instance's offers.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Profile
{
    #region Limited offers

    public sealed class LimitedOffersProfileComponent : ProfileComponentArray
    {
        private const string SERIALIZABLE_NAME = "limitedoffers";

        public LimitedOffersProfileComponent() : base()
        {
            LimitedOffers = new Dictionary<string, LimitedOfferProfileComponent>();

            foreach (string id in LimitedOfferProfileComponent.LimitedOfferIds)
            {
                LimitedOfferProfileComponent offerComponent = new LimitedOfferProfileComponent();
                offerComponent.Id = id;
                AddComponent(offerComponent);
            }
        }

        /// <summary>
        /// Kept in sync only through the AddComponent and RemoveComponent overrides. An offer whose
        /// Id changes after it is added is not re-keyed.
        /// </summary>
        public Dictionary<string, LimitedOfferProfileComponent> LimitedOffers { get; private set; }

        /// <summary>
        /// The new instance already holds default offers, and they are removed first because
        /// Dictionary.Add would throw on their duplicate Ids. ToArray takes a snapshot, so removing
        /// items does not modify the collection being enumerated.
        /// </summary>
        public override ProfileComponentBase Clone()
        {
            var copy = new LimitedOffersProfileComponent();
            foreach (var offerCopy in copy.Components.ToArray())
            {
                copy.RemoveComponent(offerCopy);
            }

            foreach (var offsetOrign in Components)
            {
                copy.AddComponent(offsetOrign.Clone());
            }
            return copy;
        }

        #region Events

        private event Action<IProfileComponent, string, object> _propertyChanged;

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }

        #endregion

        public override string SerializableName
        {
            get
            {
                return SERIALIZABLE_NAME;
            }
        }


        #region ProfileComponentArray

        /// <summary>
        /// Assumes the component is a LimitedOfferProfileComponent; the cast throws otherwise. The
        /// dictionary entry is added only if the base accepts the component, and Dictionary.Add
        /// throws if that Id is already present.
        /// </summary>
        public override bool AddComponent(ProfileComponentBase component)
        {
            if (base.AddComponent(component))
            {
                LimitedOfferProfileComponent offer = (LimitedOfferProfileComponent) component;
                LimitedOffers.Add(offer.Id, offer);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the dictionary entry under the offer's current Id.
        /// </summary>
        public override bool RemoveComponent(ProfileComponentBase component)
        {
            if (base.RemoveComponent(component))
            {
                LimitedOfferProfileComponent offer = (LimitedOfferProfileComponent)component;
                LimitedOffers.Remove(offer.Id);
                return true;
            }
            return false;
        }

        #endregion
    }

    #endregion
}
