/*
 * Permanent shop item that shows the rewards of its SpecialReward in a fixed set of reward views
 * and hooks the buy button on init.
 */
using System.Collections.Generic;
using Assets.Scripts.View.Window;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Rewards;
using UnityEngine;

namespace BubbleBirds5.View.Shop
{
	public class ShopSpecialCoinAnd3ItemPermanent : ShopItemView
	{
		[SerializeField] private UIButton _btnBuy;
		private SpecialReward _rewardItem;
		[SerializeField] private List<BaseRewardView> _rewardsView = new List<BaseRewardView>();

		private SpecialReward RewardItem
		{
			// Cast once and cached; a reward that is not a SpecialReward gives null, is tried
			// again on each access, and leaves RefreshUI drawing nothing.
			get { return _rewardItem ?? (_rewardItem = ShopItem.Reward as SpecialReward); }
		}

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
		}

		private void SetReward(List<BaseReward> rewards)
		{
			int i = 0;
			// Pairs rewards with views; rewards beyond the view count are not shown, e.g. 4
			// rewards and 3 views shows three.
			for (; i < rewards.Count && i < _rewardsView.Count; i++)
			{
				var view = _rewardsView[i];
				view.SetReward(rewards[i]);
				NGUITools.SetActive(view.gameObject, true);
			}

			// Leftover views are hidden, so fewer rewards than views never leaves stale entries
			// visible.
			for (int j = i; j < _rewardsView.Count; j++)
			{
				NGUITools.SetActive(_rewardsView[j].gameObject, false);
			}
		}
	}
}
