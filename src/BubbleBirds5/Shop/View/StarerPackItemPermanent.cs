/*
 * Fills a starter pack entry that shows coins and permanent lives from the pack's special reward,
 * then hands the pack to the base class.
 */
using BubbleBirds5.Controller.Shop;
using UnityEngine;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;

namespace BubbleBirds5.Shop.View
{
    public class StarerPackItemPermanent : StarterPackItemBase
    {
        [SerializeField]
        private BaseRewardView _rewardsPermanent = null;
        [SerializeField]
        private BaseRewardView _rewardMoneyView = null;


        public override void SetPack(IShopItem dataPack)
        {
            var specialReward = dataPack.Reward as SpecialReward;

            // Rewards of other types are ignored. If two rewards share a type, the later one is
            // shown.
            foreach (BaseReward reward in specialReward.Rewards)
            {
                if (reward.type == TypeReward.Coins)
                {
                    _rewardMoneyView.SetReward(reward);
                }
                if (reward.type == TypeReward.PermanentLives)
                {
                    _rewardsPermanent.SetReward(reward);
                }
            }

            base.SetPack(dataPack);          
        }
    }
}
