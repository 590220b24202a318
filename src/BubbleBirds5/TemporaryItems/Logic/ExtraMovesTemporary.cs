/*
 * Defines temporary item types on TemporaryItemBase. Three of them, BuyExtraMoves, ExtraMoves and
 * Sight, add nothing to the base activation. The others subscribe to a global event on activation,
 * unsubscribe on deactivation and end themselves when their condition is met. The lives item ends
 * once permanent lives are owned, the purchase pack item when a real purchase matches an active
 * purchase pack offer, and the starter pack item when the payable state turns true.
 */
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.TemporaryItems.Logic
{
    public class BuyExtraMovesTemporary : TemporaryItemBase
    {
        protected override void OnActivation()
        {
            base.OnActivation();
        }

        protected override void OnDeactivation()
        {
            base.OnDeactivation();
        }
    }

    public class ExtraMovesTemporary : TemporaryItemBase
    {
        protected override void OnActivation()
        {
            base.OnActivation();
        }

        protected override void OnDeactivation()
        {
            base.OnDeactivation();
        }
    }

    /// <summary>
    /// Checks ownership through PermanentController, both at activation and after each applied
    /// item.
    /// </summary>
    public class LiveTemporary : TemporaryItemBase
    {
        protected override void OnActivation()
        {
            GEvents.AddListener<GE_Profile.ApplyItem>(OnPurchaseItem);
            // This check runs on activation too, so a player who already owns permanent lives
            // never sees the promo: once it has removed the promo, activation is not reported.
            OnCheckActiveState();
            if (IsActive)
            {
                base.OnActivation();
            }
        }

        protected override void OnDeactivation()
        {
            GEvents.RemoveListener<GE_Profile.ApplyItem>(OnPurchaseItem);
            base.OnDeactivation();
        }

        /// <summary>
        /// Only PermanentLives items trigger the recheck; other applied items leave the item
        /// running.
        /// </summary>
        private void OnPurchaseItem(GE_Profile.ApplyItem data)
        {
            if (data.item.type == TypeReward.PermanentLives)
            {
                OnCheckActiveState();
            }
        }

        private void OnCheckActiveState()
        {
            if (PermanentController.Instance.IsPurchase(TypeReward.PermanentLives))
            {
                Remove();
            }
        }
    }

    public class PurchasePackTemporary : TemporaryItemBase
    {
        protected override void OnActivation()
        {
            GEvents.AddListener<GE_Shop.RealPurchaseItem>(OnPurchaseItem);
            base.OnActivation();
        }

        protected override void OnDeactivation()
        {
            GEvents.RemoveListener<GE_Shop.RealPurchaseItem>(OnPurchaseItem);
            base.OnDeactivation();
        }

        /// <summary>
        /// Only PurchasePackOffer instances among the active offers are checked, and their
        /// IdAddShopItems ids are compared with the bought item's Id. The first match stops the
        /// item and returns, so it stops at most once per purchase.
        /// </summary>
        private void OnPurchaseItem(GE_Shop.RealPurchaseItem data)
        {
            foreach (var activeOffer in PermanentSingleton<BubbleBirds5.Offers.Logic.OffersController>.Instance
                .GetActiveOffers())
            {
                if (activeOffer is Offers.PurchasePack.Logic.PurchasePackOffer)
                {
                    foreach (var id in activeOffer.IdAddShopItems)
                    {
                        if (data.item.Id == id)
                        {
                            OnPurchasePack();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends this item with Stop, while the lives and starter pack items call Remove.
        /// </summary>
        private void OnPurchasePack()
        {
            Stop();
        }
    }

    public class SightTemporary : TemporaryItemBase
    {
        protected override void OnActivation()
        {
            base.OnActivation();
        }

        protected override void OnDeactivation()
        {
            base.OnDeactivation();
        }
    }

    public class StarterPackTemporary : TemporaryItemBase
    {
        protected override void OnActivation()
        {
            GEvents.AddListener<GE_Shop.ChangeStatePayble>(OnChangeStatePayble);
            base.OnActivation();
        }

        protected override void OnDeactivation()
        {
            GEvents.RemoveListener<GE_Shop.ChangeStatePayble>(OnChangeStatePayble);
            base.OnDeactivation();
        }

        /// <summary>
        /// A change to non-payable is ignored; only isPayble true removes the item.
        /// </summary>
        private void OnChangeStatePayble(GE_Shop.ChangeStatePayble data)
        {
            if (data.isPayble)
            {
                DeactivatePromo();
            }
        }

        private void DeactivatePromo()
        {
            Remove();
        }
    }
}
