/*
 * Bonus-mode refill-lives window. On init it caches the bonus energy info and the
 * "buyExtraEnergyTimer" temporary item, and hooks the ads and OK buttons. While subscribed, server
 * time and energy events refresh the countdown and the lives count. UpdateState picks one of two
 * layouts. With five or more lives it shows the full-lives title and message with only the OK
 * button. Below five it shows the hearts, timer and buy blocks, and offers the ads button only
 * while the extra-energy timer is inactive.
 */
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_BonusLocation;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.View.Shop
{
    public class RefillEnergyViewBonus : RefillEnergyView
    {
        [SerializeField] private UIButton _adsButton;
        [SerializeField] private UIButton _okButton;
        
        private IBonusEnergyInfo _energyInfo;
        private ITemporaryItem _energyTimer;
        
        protected override void InitSpecificSettings()
        {
            _energyInfo = PermanentSingleton<BubbleBirds5.BonusLocation.Logic.BonusLocationController>.Instance.Energy;
            _adsButton.onClick.Add(new EventDelegate(AdsButtonOnClick));
            _okButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
            // While this timer is active, UpdateState withholds the ads offer.
            _energyTimer = PermanentSingleton<TemporaryItemsController>.Instance.GetItem("buyExtraEnergyTimer");
        }
        
        protected override void SubscribeToEvents()
        {
            // These registrations must mirror UnsubscribeFromEvents exactly, handler for handler.
            GEvents.AddListener<UpdateServerTime>(OnUpdateTime);
            GEvents.AddListener<UpdateEnergy>(OnUpdateEnergy);
        }
        
        protected override void UnsubscribeFromEvents()
        {
            GEvents.RemoveListener<UpdateServerTime>(OnUpdateTime);
            GEvents.RemoveListener<UpdateEnergy>(OnUpdateEnergy);
        }

        private void OnUpdateTime(UpdateServerTime data)
        {
            UpdateTime();
        }
        
        private void OnUpdateEnergy(UpdateEnergy data)
        {
            UpdateEnergy();
        }
        
        protected override void UpdateState()
        {
            UpdateTime();
            UpdateEnergy();

            int count = _energyInfo.CurrentValue;
            
            // Five or more counts as full; e.g. 5 lives hides the hearts, timer and buy blocks and
            // leaves only OK.
            if (count >= 5)
            {
                SetTitle(true, "Common/BonusLivesFull_Test1");
                SetMessage("Common/BonusLivesFull_Test2");
                SetHeartsBlockActive(false);
                SetTimeBlockActive(false);
                SetBuyButtonActive(false);
                UpdateOkButton(true);
                UpdateAdsButton(false);
            }
            else
            {
                // E.g. a running timer makes adsIsActive false, which hides the ads button and
                // shows the full-lives message text instead of the video prompt.
                bool adsIsActive = !_energyTimer.IsActive;
                
                // Below full, the title block is turned off.
                SetTitle(false, string.Empty);
                SetMessage(adsIsActive
                    ? "Common/BonusLevelsWatchVideoText"
                    : "Common/BonusLivesFull_Test2");
                SetHeartsBlockActive(true);
                SetTimeBlockActive(true);
                SetBuyButtonActive(true);
                UpdateOkButton(false);
                UpdateAdsButton(adsIsActive);
            }
        }
        
        private void UpdateTime()
        {
            // Shows the time left until the next life is restored.
            SetTime(_energyInfo.TimeToRestoring);
        }

        private void UpdateEnergy()
        {
            SetLivesCount(_energyInfo.CurrentValue);
        }

        private void UpdateOkButton(bool isActive)
        {
            NGUITools.SetActive(_okButton.gameObject, isActive);
        }

        private void UpdateAdsButton(bool isActive)
        {
            NGUITools.SetActive(_adsButton.gameObject, isActive);
        }
    }
}
