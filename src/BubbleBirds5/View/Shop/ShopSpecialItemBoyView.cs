/*
 * Shop offer tile that lists each reward of a SpecialReward in its own slot and buys through the
 * base class's BuyButtonOnClick. RefreshUI fills the slots and then lays out the grids holding
 * them again.
 */
using BubbleBirds5.Controller.Shop;

using System.Collections.Generic;

using UnityEngine;
using CalveVel.Model.Rewards;

namespace BubbleBirds5.View.Shop
{

    /// <summary>
    /// Существует с 6.6.6 версией. Заменяет стандартный ShopSpecialItemView.
    /// Предназначен для отображения нескольких наград в оффере (кейс){ то есть Special Reward из CalveVel }.
    /// </summary>
    public class ShopSpecialItemBoyView : ShopSpecialItemView
    {
        [SerializeField]
        UIButton _btnBuy;

        [SerializeField]
        List<UIGrid> _grids = new List<UIGrid>();

        [SerializeField]
        List<BaseRewardView> _rewardsView = new List<BaseRewardView>();

        public override void OnInit()
        {
            _btnBuy.onClick.Add(new EventDelegate(BuyButtonOnClick));
            base.OnInit();
        }

        public override void RefreshUI()
        {
            if (RewardItem == null || ShopItem == null)
                return;

            SetReward(RewardItem.Rewards);
            RepositionGrid();
        }

        private void SetReward(List<BaseReward> rewards)
        {
            int i;
            // Fills slots up to the shorter of the two lists. With 2 rewards and 4 slots, slots 0
            // and 1 are shown and 2 and 3 hidden; rewards beyond the slot count are not shown.
            for (i = 0; i < rewards.Count && i < _rewardsView.Count;  i++)
            {
                BaseRewardView curItem = _rewardsView[i];
                curItem.SetReward(rewards[i]);
                NGUITools.SetActive(curItem.gameObject, true);
            }

            for (int k = i; k < _rewardsView.Count; k++)
                NGUITools.SetActive(_rewardsView[k].gameObject, false);
        }

        private void RepositionGrid()
        {
            for (int i = 0; i < _grids.Count; i++)
            {
                _grids[i].Reposition();
                // Lays the grid out now and also flags it, so NGUI repeats the layout on its next
                // update.
                _grids[i].repositionNow = true;
            }
        }
    }
}
