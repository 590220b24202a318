/*
 * Base view for time-limited shop offers. SetShopItem caches the item's SpecialReward and its
 * timer object. While the view is enabled, every UpdateServerTime event refreshes the countdown
 * label and switches the timer clip to the expired one once the remaining time reaches zero.
 * Subclasses can rename the two timer clips.
 */
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;

using I2.Loc;


using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;

using BubbleBirds5.TemporaryItems.Logic;

namespace BubbleBirds5.View.Shop
{
    public class ShopSpecialItemView : ShopItemView
    {
        [SerializeField]
        UILabel _lbTimer;
        [SerializeField]
        UILabel _lbPrice;

        [SerializeField]
        UnityEngine.Animation _animTimer;

        private bool _isPlayAnimEndTime = false;

        /// <summary>
        /// Получить ссылку на объект
        /// </summary>
        public SpecialReward RewardItem
        {
            // The cast is done once and cached, and SetShopItem overwrites the cache, so switching
            // items does not keep the old reward. When the reward is not a SpecialReward the
            // result is null and the cast repeats on each read.
            get { return _rewardItem ?? (_rewardItem = ShopItem.Reward as SpecialReward); }
        }
        private SpecialReward _rewardItem;
        private ITemporaryItem _timer;

        public virtual ITemporaryItem Timer
        {
            get { return _timer; }
        }

        protected virtual string NameTimerAnimNull { get { return "NullTimer"; } }
        protected virtual string NameTimerAnimDefault { get { return "Default"; } }

        public override void SetShopItem(IShopItem item)
        {
            _rewardItem = item.Reward as SpecialReward;
            
            base.SetShopItem(item);
            // Null unless the item's data object is an ITemporaryItem; OnUpdateTime then leaves
            // the label alone.
            _timer = ShopItem.DataObj as ITemporaryItem;

            if (_lbPrice)
                _lbPrice.text = item.ShopItemInfo.PriceUI;
        }

        protected virtual void OnUpdateTime(UpdateServerTime e)
        {
            if (_lbTimer != null && Timer != null)
            {
                // Remaining seconds are truncated, so 0.9 seconds already counts as expired and
                // switches to the null-timer clip.
                SetAnimEndTime((int)Timer.RemainTime.TotalSeconds == 0);
                _lbTimer.text = TimeManager.GetHourTimer(Timer.RemainTime.TotalSeconds, 3);
            }
        }

        private void OnEnable()
        {
            GEvents.AddListener<UpdateServerTime>(OnUpdateTime);
            // Forced, so the default clip plays on every enable even if the flag already says
            // false.
            SetAnimEndTime(false, true);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<UpdateServerTime>(OnUpdateTime);
        }

        private void SetAnimEndTime(bool val, bool force = false)
        {
           
            if (_animTimer != null)
            {
                // A clip plays only when the expired state flips, so ticks with an unchanged state
                // don't restart it.
                if (_isPlayAnimEndTime != val || force)
                {
                    _isPlayAnimEndTime = val;
                    if (val == true)
                        _animTimer.Play(NameTimerAnimNull);
                    else
                        _animTimer.Play(NameTimerAnimDefault);
                }

            }
        }
    }
}
