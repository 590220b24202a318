/*
 * Quest popup that slides its content in from the side and shows the running quest, the overall
 * quest progress and the inventory. It reloads the running quest when a quest closes or fails.
 * Show turns off the base animation and tweens _movePart from _windowXSize to zero, calling
 * BeforeShow at the start and AfterShow when the tween ends. Hide goes through CustomHide, which
 * tweens the part back out and calls the base Hide only when that tween finishes. The quest-state
 * listener is added in BeforeShow and removed in BeforeHide, so it is active only while the window
 * is open.
 */
using System;
using CalveVel.Helpers;
using Singleton = CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Quest.Logic;
using BubbleBirds5.GlobalEvents;

using UnityEngine;
using DG.Tweening;

namespace BubbleBirds5.Quest.View
{
	public class QuestView : PopupCustom
	{
		[SerializeField] 
		private UIProgressBar _progress;

		[SerializeField]
		private UILabel _lbProress;

		[SerializeField] 
		private Transform _movePart;

		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _homeButton;

		[SerializeField]
		private UIButton _addCloseButton;

		[SerializeField]
		private InventoryQuestManager _inventoryManager;

		[SerializeField]
		private QuestItemView _questItem;

		[SerializeField]
		private float _windowXSize = 400f;

		[SerializeField]
		private float _speedMove = 1.0f;

		private IQuest _runningQuest;
		private Action _onComplete;

		public QuestItemView CurQuestView
		{
			get
			{
				return _questItem;
			}
		}

		public override void Init()
		{
			_closeButton.onClick.Add(new EventDelegate(OnCloseButtonClicked));
			_addCloseButton.onClick.Add(new EventDelegate(OnCloseButtonClicked));
			// The home button gets a handler only while the meta game is active; otherwise it is
			// hidden.
			if(Singleton.PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive)
				_homeButton.onClick.Add(new EventDelegate(OnHomeButtonClicked));
			else
				NGUITools.SetActive(_homeButton.gameObject, false);

			_inventoryManager.Initialize();

			base.Init();
		}
		
		private void OnCloseButtonClicked()
		{
			Hide();
		}

		private void OnHomeButtonClicked()
		{
			Singleton.PermanentSingleton<MetaGameController>.Instance.SwitchMetaMap();
		}

		public override void Show(CalveVel.View.Popups.PopupParameters param = null)
		{
			isNeedAnimataion = false;
			base.Show(param);

			AnimShowWindow();
		}

		public override void BeforeShow()
		{
			InitializeNextQuest();
			GEvents.AddListener<GE_MetaGame.ChangeStateQuest>(OnQuestChangeState);

			NGUITools.SetActiveSelf(gameObject, true);
			NGUITools.SetActiveChildren(gameObject, true);
		}

		public override void AfterShow()
		{
			base.AfterShow();
		}

		#region animation
		private void AnimShowWindow()
		{
			// Reports the main panel as hidden while this window is in front; AnimHideWindow
			// reports it as shown again.
			GE_Common.ChangeShowMainPanel ge_changeShow = new GE_Common.ChangeShowMainPanel();
			ge_changeShow.isShow = false;
			GEvents.Report(ge_changeShow);


			// The part starts one window width to the right and slides linearly to zero;
			// _speedMove is passed as the tween's duration in seconds, not as a speed.
			_movePart.localPosition = new Vector3(_windowXSize, 0f);
			BeforeShow();

			Singleton.Singleton<PopupAnimatedController>.Instance.ShowDarkBack(this);
			// Killing the tweens targeted at this stops a running hide tween, so a hide cut short
			// by a show cannot call Hide_Internal later.
			DOTween.Kill(this);
			DOTween.To(()=> _movePart.localPosition, x=> _movePart.localPosition = x, Vector3.zero, _speedMove).SetEase(Ease.Linear).
				OnComplete(() => 
				{
					AfterShow();
				}).SetTarget(this);
		}

		private void AnimHideWindow()
		{
			GE_Common.ChangeShowMainPanel ge_changeShow = new GE_Common.ChangeShowMainPanel();
			ge_changeShow.isShow = true;
			GEvents.Report(ge_changeShow);

			BeforeHide();
			// The dark back is removed only if the animated popup controller still exists.
			if(Singleton.Singleton<PopupAnimatedController>.Exist)
			{
				Singleton.Singleton<PopupAnimatedController>.Instance.HideDarkBack(this);
			}
			DOTween.Kill(this);
			DOTween.To(()=> _movePart.localPosition, x=> _movePart.localPosition = x, new Vector3(_windowXSize, 0f, 0f), _speedMove).SetEase(Ease.Linear).
				OnComplete(() => 
				{
					Hide_Internal();
				})
				.SetTarget(this);


		}
		#endregion

		/// <summary>
		/// Calls the base Hide directly, because the Hide override here would start the slide-out
		/// again.
		/// </summary>
		private void Hide_Internal()
		{
			base.Hide();
		}

		/// <summary>
		/// The callback is stored and run once from AfterHide, then cleared; a second call before
		/// the hide ends replaces the first callback.
		/// </summary>
		public void CustomHide(Action onComplete)
		{
			_onComplete = onComplete;
			CustomHide();
		}

		public override void CustomHide()
		{
			base.CustomHide();
			
			AnimHideWindow();
		}

		public override void Hide()
		{
			CustomHide();
		}

		public override void BeforeHide()
		{
			GEvents.RemoveListener<GE_MetaGame.ChangeStateQuest>(OnQuestChangeState);
			base.BeforeHide();
		}

		public override void AfterHide()
		{
			base.AfterHide();
			NGUITools.SetActiveChildren(gameObject, false);
			NGUITools.SetActiveSelf(gameObject, false);

			if (_onComplete != null) 
			{
				_onComplete();
				_onComplete = null;
			}
			
		}
		private void InitializeNextQuest()
		{
			_runningQuest = Singleton.PermanentSingleton<QuestController>.Instance.RunningQuest;
			// With no running quest, the progress bar and quest item keep whatever they showed
			// before.
			if (_runningQuest != null)
			{
				_progress.value = Singleton.PermanentSingleton<QuestController>.Instance.TotalCompleteProgress;
				// The cast truncates, so a value of 0.457 shows as "45%".
				_lbProress.text = string.Format("{0}%", (int)(_progress.value * 100));
				_questItem.Initialize(_runningQuest);
			}
		}

		private void OnQuestChangeState(GE_MetaGame.ChangeStateQuest data)
		{
			// Only the closed and failed states reload the running quest; every other state change
			// is ignored here.
			switch (data.quest.State)
			{
				case CalveVel.Profile.QuestState.closed:
					InitializeNextQuest ();
					break;
				case CalveVel.Profile.QuestState.failed:
					InitializeNextQuest ();
					break;
				default:
					break;
			}
		}

	}
}
