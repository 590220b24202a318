/*
 * Fills a starter pack entry that shows coins and power-ups from the pack's special reward, then
 * hands the pack to the base class.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using UnityEngine;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Shop.View
{
    public class StarerPackItemPowerup : StarterPackItemBase
    {
        [SerializeField]
        private BaseRewardView _rewardMoneyView = null;
        [SerializeField]
        private List<BaseRewardView> _rewardsPowerupView = new List<BaseRewardView>();
       

        public override void SetPack(IShopItem dataPack)
        {
            if (dataPack == null)
            {
                Debug.LogError("Error!!! SetPack null IShopItem");
                return;
            }

            var specialReward = dataPack.Reward as SpecialReward;

            int index = 0;
            foreach (BaseReward reward in specialReward.Rewards)
            {
                if (reward.type == TypeReward.Coins)
                {
                    _rewardMoneyView.SetReward(reward);
                }
                // Fire, Bomb and Rainbow rewards fill the power-up views in order. With two views
                // and rewards Fire, Coins, Bomb, Rainbow, Fire and Bomb are shown and Rainbow is
                // dropped. Views left over keep their previous content.
                if (IsPowerUp(reward.type) && index < _rewardsPowerupView.Count)
                {
                    _rewardsPowerupView[index].SetReward(reward);
                    index++;
                }
            }

            base.SetPack(dataPack);                     
        }

        private bool IsPowerUp(TypeReward reward)
        {
            if (reward == TypeReward.Fire ||
                reward == TypeReward.Bomb ||
                reward == TypeReward.Rainbow)
            {
                return true;
            }

            return false;
        }
    }
}
