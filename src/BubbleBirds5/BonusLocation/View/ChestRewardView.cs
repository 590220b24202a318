/*
 * Shows a chest-opening reward window. Before the window shows, every chest and every reward slot
 * is hidden. After it shows, the chest at the current chest number is enabled and opened, the
 * available rewards fill the slots, and a give-reward animation plays. The window ends either from
 * the close button or from a timer of _timerEndRewardAuto seconds. Both paths reach OnEndAnim,
 * which stops the timer and calls OnGetAward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.View.Window;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller.Shop;
using Spine.Unity;
using UnityEngine;

namespace BubbleBirds5.BonusLocation.View
{
	public class ChestRewardView : BaseWindow<ChestRewardView.ChestRewardParams>
	{
		public class ChestRewardParams : DefaultWindowParam
		{
			public IBonusProgressInfo BonusProgress;
			public Action OnGetAward;
		}

		[SerializeField] 
		private UIButton _btnCloseAward;
		[SerializeField]
		private string _openChestAnim;
		[SerializeField]
		private SkeletonAnimation[] _chests;
		[SerializeField]
		private List<BaseRewardView> _rewardsView;
		[SerializeField] 
		private Animation _animReward;

		[SerializeField]
		private string _animName2Reward = "give2reward";
		[SerializeField]
		private string _animName3Reward = "give3reward";

		[SerializeField]
		private float _timerEndRewardAuto = 4f;

		private SkeletonAnimation _curChest;
		private Coroutine _waitEndAnimRoutine;
		
		protected override void OnAfterShowWindow(ChestRewardParams data)
		{
			base.OnAfterShowWindow(data);
			// A chest number outside _chests yields null. In that case nothing animates, no timer
			// starts and only an error is logged.
			_curChest = SetCurrentChest(data.BonusProgress.CurrentChestNumber);
			if (_curChest != null)
			{
				_curChest.PlayAnim(_openChestAnim);
				SetRewards(data.BonusProgress.AvailableRewards);
				PlayAnimGiveReward(data.BonusProgress.AvailableRewards.Count);
				// The coroutine handle is kept so that an early button press can stop the timer
				// before it fires.
				_waitEndAnimRoutine = StartCoroutine(WaitEndAnim(_timerEndRewardAuto, OnEndAnim));
			}
			else
			{
				Debug.LogErrorFormat("No find {0} chest", data.BonusProgress.CurrentChestNumber);
			}
		}
		
		protected override void OnPreShowWindow(ChestRewardParams data)
		{
			base.OnPreShowWindow(data);
			foreach (var chest in _chests)
			{
				chest.gameObject.SetActive(false);
			}

			foreach (var rewardView in _rewardsView)
			{
				NGUITools.SetActive(rewardView.gameObject, false);
			}
		}

		public override void OnInit()
		{
			// Registered once at init, so the close button ends the window through the same path
			// as the timer.
			_btnCloseAward.onClick.Add(new EventDelegate(OnEndAnim));
			base.OnInit();
		}

		protected override void OnAfterHide()
		{
			base.OnAfterHide();
		}

		private SkeletonAnimation SetCurrentChest(int index)
		{
			SkeletonAnimation currentChest = null;
			// Activates only the chest whose index matches and deactivates the rest; with index 1
			// and three chests, only the second is shown and returned.
			for (int i = 0; i < _chests.Length; i++)
			{
				if (i == index)
				{
					currentChest = _chests[i];
					_chests[i].gameObject.SetActive(true);
				}
				else
				{
					_chests[i].gameObject.SetActive(false);
				}
			}

			return currentChest;
		}

		private void SetRewards(List<BaseReward> rewards)
		{
			// Walks the slots, not the rewards: with 4 slots and 2 rewards, slots 0–1 show rewards
			// and slots 2–3 are hidden. Rewards beyond the slot count are not shown.
			for (var i = 0; i < _rewardsView.Count; i++)
			{
				var item = _rewardsView[i];
				if (i < rewards.Count)
				{
					item.SetReward(rewards[i], null);
					NGUITools.SetActive(item.gameObject, true);
				}
				else
				{
					NGUITools.SetActive(item.gameObject, false);
				}
			}
		}

		private void PlayAnimGiveReward(int countReward)
		{
			// One or two rewards use the two-reward clip and three or more use the three-reward
			// clip; zero rewards also pick the two-reward clip.
			if (countReward <= 2)
			{
				_animReward.Play(_animName2Reward);
			}
			else
			{
				_animReward.Play(_animName3Reward);
			}
		}

		private IEnumerator WaitEndAnim(float duration, Action onComplete)
		{
			yield return new WaitForSeconds(duration);
			// Cleared before the callback, so OnEndAnim sees no running timer and does not try to
			// stop a finished coroutine.
			_waitEndAnimRoutine = null;
			onComplete?.Invoke();
		}

		private void OnEndAnim()
		{
			if (_waitEndAnimRoutine != null)
			{
				StopCoroutine(_waitEndAnimRoutine);
				_waitEndAnimRoutine = null;
			}
			Parameters.OnGetAward?.Invoke();
		}
	}
}
