/*
 * Shop view for a special offer. It wires a buy button to the base purchase handler and shows the
 * offer's rewards in a fixed set of reward slots. OnInit must run before clicks reach the handler,
 * and RefreshUI redraws the slots from RewardItem.
 */
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.Controller.Shop;
using DG.Tweening;

namespace BubbleBirds5.View.Shop
{
    public class ShopSpecialPermanentAnd2ItemsSale : ShopSpecialItemView
    {                                   
        [SerializeField]
        private UIButton _btnBuy; 
    
        [SerializeField]
        private List<BaseRewardView> _rewardsView = new List<BaseRewardView>();
                
        public override void OnInit()
        {         
            _btnBuy.onClick.Add(new EventDelegate(new EventDelegate.Callback(BuyButtonOnClick)));
            base.OnInit();
        }
            
        public override void RefreshUI()
        {       
            // Nothing is redrawn until both the reward item and the shop item are set.
            if (RewardItem == null || ShopItem == null) return;
            SetReward(RewardItem.Rewards); 
        }

        protected override string NameTimerAnimDefault => "DefaultWhite";
        protected override string NameTimerAnimNull => "NullTimerWhite";

        /// <summary>
        /// Pairs rewards with slots by index. With three rewards and two slots, both slots show and
        /// the third reward is not displayed. With one reward and two slots, the first slot shows
        /// and the second is hidden.
        /// </summary>
        private void SetReward(List<BaseReward> rewards)
        {
            int lastIndex = 0;
            for (; lastIndex < rewards.Count && lastIndex < _rewardsView.Count; lastIndex++)
            {
                var reward = _rewardsView[lastIndex];
                reward.SetReward(rewards[lastIndex], null);
                NGUITools.SetActive(reward.gameObject, true);
            }

            for (int i = lastIndex; i < _rewardsView.Count; i++)
            {
                NGUITools.SetActive(_rewardsView[i].gameObject, false);
            }
        }
    }
}
