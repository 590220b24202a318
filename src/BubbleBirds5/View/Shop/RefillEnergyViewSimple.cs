/*
 * Regular refill-lives window backed by EnergyController. Init caches the controller and hooks the
 * ask-friends button. Server time and energy events refresh the countdown and the lives label.
 * UpdateState refreshes both and then shows blocks according to the energy count.
 */
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Profile;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.View.Shop
{
    public class RefillEnergyViewSimple : RefillEnergyView
    {
        [SerializeField] private UIButton _askFriendsButton;

        private EnergyController _energy;

        protected override void InitSpecificSettings()
        {
            _energy = PermanentSingleton<EnergyController>.Instance;
            _askFriendsButton.onClick.Add(new EventDelegate(AskFriendsButtonOnClick));
        }
        
        protected override void SubscribeToEvents()
        {
            // These registrations must mirror UnsubscribeFromEvents exactly.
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

            // There are three bands: 5 or more hides every block, 1 to 4 shows only the timer, and
            // exactly 0 shows hearts, timer and buy button.
            int count = _energy.Energy;
            if (count >= 5)
            {
                SetTitle(false, string.Empty);
                SetHeartsBlockActive(false);
                SetTimeBlockActive(false);
                SetBuyButtonActive(false);
                return;
            }
            
            // E.g. 3 lives leaves only the countdown to the next life visible.
            if (count > 0)
            {
                SetTitle(false, string.Empty);
                SetHeartsBlockActive(false);
                SetTimeBlockActive(true);
                SetBuyButtonActive(false);
                return;
            }
            
            // A negative count matches no branch and leaves the blocks as they were.
            if (count == 0)
            {
                SetTitle(false, string.Empty);
                SetHeartsBlockActive(true);
                SetTimeBlockActive(true);
                SetBuyButtonActive(true);
            }
        }
        
        private void UpdateTime()
        {
            // The countdown shows the time until energy is next added.
            SetTime(_energy.RemainingTimeAddEnergy);
        }

        private void UpdateEnergy()
        {
            SetLivesCount(_energy.Energy);
        }
    }
}
