/*
 * Sale variant of the special shop offer. It fills its reward views from the reward list, hooks
 * the buy button on init and names white timer animations.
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
	public class ShopSpecialCoinAnd3ItemsSale : ShopSpecialItemView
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
			// leaves the third for the next loop.
			for (; i < rewards.Count && i < _rewardsView.Count; i++)
			{
				var view = _rewardsView[i];
				view.SetReward(rewards[i]);
				NGUITools.SetActive(view.gameObject, true);
			}

			// Views from the first unused index on are hidden, so an empty reward list hides every
			// view.
			for (int j = i; j < _rewardsView.Count; j++)
			{
				NGUITools.SetActive(_rewardsView[j].gameObject, false);
			}
		}
	}
}
