/*
 * Runs a one-time tutorial for the rewarded-ads map button. When enabled, it queues itself only if
 * it is not completed, the last map progress entry exists at level 7 or higher, and no reward
 * video has been watched. When the queue starts it, the button is blocked and moved under
 * newPointAttachBtn, and the light overlay fades in before the message appears. A tap on the
 * button or the extra tap area opens a free AdsRewardWindow and restores the button. Completion is
 * saved when UIStateApplyRewards reports the window hidden, or when back is pressed.
 */
using System;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Rewards;
using BubbleBirds5.Queue;
using BubbleBirds5.RewardAds.View;
using BubbleBirds5.View.Map.Controls;

namespace BubbleBirds5.View.Map
{
	public class TutorialAdsReward : MonoBehaviour
	{
		[SerializeField]	
		private TutorialLightObjectMap _lightObj = null;
		[SerializeField]
		private GameObject _tutorialObj = null;
		[SerializeField]
		private Transform oldPointAttachBtn = null;
		[SerializeField]
		private Transform newPointAttachBtn = null;
		[SerializeField]
		private UIBtnAdsReward btnAdsReward = null;
		[SerializeField]
		private UIButton btnAddAreaTapReward = null;
		[SerializeField]
		private UISprite sprBack = null;
		[SerializeField]
		private GameObject msgObj = null;
		
		
		/// <summary>
		/// This gates OnClickBtn, so taps outside the tutorial never open the free reward window.
		/// </summary>
		private bool _IsTutorialActive = false;

		#region Properties

		private bool IsTutorialActive
		{
			get { return _IsTutorialActive; }
			set { _IsTutorialActive = value; }
		}

		private bool TutorialIsCompleted
		{
			get
			{
				return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("TutorialAdsCompleted");
			}
			set
			{
				if (value)
				{
					PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip("TutorialAdsCompleted");
				}
			}
		}

		private void OnEnable()
		{
			StartTutorial();
		}
		
		private void OnDisable()
		{
			// Removing a delegate that was never added is a no-op for a C# delegate, so this is
			// harmless if the tutorial never started.
			btnAdsReward.onClickBtn -= OnClickBtn;
			GEvents.RemoveListener<UIStateApplyRewards>(OnHideWindowApplyReward);
		}
		#endregion

		#region Events

		/// <summary>
		/// The back path saves completion at once, without waiting for a reward window.
		/// </summary>
		public void OnClickBack()
		{
			HideTutorial();
			OnCompleteTutorial();
		}

		#endregion

		#region Logic
		private void StartTutorial()
		{
			if (!TutorialIsCompleted)
			{
				// Takes the last map progress entry. If it is null, the tutorial is not queued.
				// For example, level 6 gives false and level 7 gives true.
				var tutorialFlag =CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance.Current.GetMapProgress().Last;
				bool isValidFlag = true;
				if(tutorialFlag != null)
					isValidFlag =tutorialFlag.GetLevelNumber() >= 7;
				else
					isValidFlag = false;
				
				// A watched reward video disqualifies the tutorial whatever the level.
				if (
					CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance.Current.VideoAdsReward.IsRewardVideoWatched)
				{
					isValidFlag = false;
				}


				if (isValidFlag)
				{
					PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueTutorialAds", OnStartTutorial, 8);
				}
			}
		}

		private void OnStartTutorial(object data)
		{
			GEvents.AddListener<UIStateApplyRewards>(OnHideWindowApplyReward);
			// Removing before adding keeps a repeated start from subscribing OnClickBtn twice.
			btnAdsReward.onClickBtn -= OnClickBtn;
			btnAdsReward.onClickBtn += OnClickBtn;
			// Clearing leaves OnClickBtn as the only handler on the tap area.
			btnAddAreaTapReward.onClick.Clear();
			btnAddAreaTapReward.onClick.Add(new EventDelegate(OnClickBtn));
			
			NGUITools.SetActive(msgObj, false);
			NGUITools.SetActive(_tutorialObj, false);
			IsTutorialActive = true;
			btnAdsReward.IsBlocked = true;
			// The button is reparented and its local position zeroed. HideTutorial moves it back
			// to oldPointAttachBtn the same way.
			btnAdsReward.transform.SetParent(newPointAttachBtn);
			btnAdsReward.transform.localPosition = Vector3.zero;
			
			// ShowMsg is the fade's completion callback, so the message appears only after the
			// one-second fade.
			_lightObj.Show(ShowMsg , true, 1, TutorialLightObjectMap.LightPreset.normalBack);
			NGUITools.SetDirty(btnAdsReward);
			
		}

		private void ShowMsg()
		{
			NGUITools.SetActive(_tutorialObj, true);
			NGUITools.SetActive(msgObj, true);
		}

		private void OnClickBtn()
		{
			if (IsTutorialActive)
			{
				AdsRewardWindow window = Singleton<UIController>.Instance.Get<AdsRewardWindow>();
				AdsRewardWindow.ShowParameters param = new AdsRewardWindow.ShowParameters();
				param.isFree = true;
				param.showOrder = 98;
				window.Show(param);
				// This releases the queue item right away, but completion waits for the reward
				// window's hide event in OnHideWindowApplyReward.
				HideTutorial();
			}
		}
		
		private void OnHideWindowApplyReward(UIStateApplyRewards data)
		{
			// Only the hide notification (isShow false) completes the tutorial; the show
			// notification is ignored.
			if (data.isShow == false)
			{
				OnCompleteTutorial();
			}
		}

		private void HideTutorial()
		{
			_lightObj.Hide();
			NGUITools.SetActive(_tutorialObj, false);
			btnAdsReward.transform.SetParent(oldPointAttachBtn);
			btnAdsReward.transform.localPosition = Vector3.zero;
			
			PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueTutorialAds");
		}

		private void OnCompleteTutorial()
		{
			TutorialIsCompleted = true;
			btnAdsReward.onClickBtn -= OnClickBtn;
			GEvents.RemoveListener<UIStateApplyRewards>(OnHideWindowApplyReward);
			IsTutorialActive = false;
			btnAdsReward.IsBlocked = false;
		}


		#endregion
	}
}
