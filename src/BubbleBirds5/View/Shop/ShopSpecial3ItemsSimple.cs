/*
 * Special shop offer that fills its reward views from the offer's reward list and hooks its buy
 * button on init. It supplies white variants of the timer animation names.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using CalveVel.Model.Rewards;
using UnityEngine;

namespace BubbleBirds5.View.Shop
{
	public class ShopSpecial3ItemsSimple : ShopSpecialItemView
	{
		[SerializeField] private UIButton _btnBuy;
		[SerializeField] private List<BaseRewardView> _rewardsView = new List<BaseRewardView>();

		public override void OnInit()
		{
			_btnBuy.onClick.Add(new EventDelegate(BuyButtonOnClick));
			base.OnInit();
		}

		protected override string NameTimerAnimDefault
		{
			get { return "DefaultWhite"; }
		}

		protected override string NameTimerAnimNull
		{
			get { return "NullTimerWhite"; }
		}

		public override void RefreshUI()
		{
			// Nothing is drawn until both the reward and the shop item exist.
			if (RewardItem == null || ShopItem == null)
				return;
			
			SetReward(RewardItem.Rewards);
		}

		private void SetReward(List<BaseReward> rewards)
		{
			int i = 0;
			// Views are filled pairwise with rewards; e.g. 2 rewards and 3 views shows two and
			// hides the third.
			for (; i < rewards.Count && i < _rewardsView.Count; i++)
			{
				var view = _rewardsView[i];
				view.SetReward(rewards[i]);
				NGUITools.SetActive(view.gameObject, true);
			}

			// Views left over after the rewards run out are hidden, so an empty list hides them
			// all.
			for (int j = i; j < _rewardsView.Count; j++)
			{
				NGUITools.SetActive(_rewardsView[j].gameObject, false);
			}
		}
	}
}
