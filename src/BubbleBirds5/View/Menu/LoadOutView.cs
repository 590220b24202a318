/*
 * Shows the popup that opens before a level starts, with the level name, the goal, earned stars,
 * the first reward icon, boosts and a Facebook connect button, next to a leaderboard for that
 * level. Callers set Level and LevelProgress before showing it, since BeforeShow reads
 * Level.LevelID. The show hooks hide the ad banner and show the leaderboard, and the hide hooks
 * reverse both. Play and close both hide the popup, but Play is reported only from AfterHide, once
 * hiding has finished, and is followed by AfterHideAction.
 */
using System;
using DG.Tweening;
using I2.Loc;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Level;
using BubbleBirds5.View.Boosts;
using BubbleBirds5.View.PlayerLeaderboard;
using UnityEngine;
using CalveVel.View.Popups;

namespace BubbleBirds5.View.Menu
{
	public class LoadOutView : PopupAnimated
	{
		/// <summary>
		/// Public field rather than event; it is raised from AfterHide, and only when the play
		/// button started the hide.
		/// </summary>
		public Action PlayButtonClicked;

		[SerializeField]
		private UIButton _connectFBButton;

		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _playButton;

		[SerializeField]
		private UILabel _levelNameLabel;

		[SerializeField]
		private UILabel _goalLabel;

		[SerializeField]
		private GoalContainer _goal;

		[SerializeField]
		private UISprite[] _starSprites;

		[SerializeField]
		private UIGrid btnContainer;

		[SerializeField]
		private UISprite _levelRewardIcon;

		[SerializeField]
		private BoostsView _boostsView;

		private LevelFileData _levelFileData;

		private bool _playClick;

		private ILevelProgress _levelProgress;

		public event Action ConnectFBButtonClicked;

		public event Action CloseButtonClicked;

		public event Action AfterHideAction;

		public Boost FreeBoost { get; private set; }

		public BoostsView BoostsView
		{
			get
			{
				return this._boostsView;
			}
		}

		public LevelFileData Level
		{
			get
			{
				return this._levelFileData;
			}
			set
			{
				// A null level is stored but leaves every label and icon as they were.
				this._levelFileData = value;
				if (this._levelFileData != null)
				{
					this._goalLabel.text = this.GetGoalName(this._levelFileData.LevelGoal);
					this._goal.SetGoal(this._levelFileData.LevelGoal);
					this._levelNameLabel.text = ScriptLocalization.Get("Common/Level") + " " + this._levelFileData.GetLevelNumber();
					if (this._levelFileData.LevelRewards != null && this._levelFileData.LevelRewards.Count > 0)
					{
						NGUITools.SetActive(this._levelRewardIcon.gameObject, true);
						// Only the first reward's type picks the icon; MakePixelPerfect resizes
						// the sprite to its new image.
						this._levelRewardIcon.spriteName = PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(this._levelFileData.LevelRewards[0].type);
						this._levelRewardIcon.MakePixelPerfect();
						this._levelRewardIcon.SetDirty();
					}
					else
					{
						// With no rewards the icon is hidden; a later level with rewards shows it again.
						NGUITools.SetActive(this._levelRewardIcon.gameObject, false);
					}
				}
			}
		}

		public ILevelProgress LevelProgress
		{
			get
			{
				return this._levelProgress;
			}
			set
			{
				this._levelProgress = value;
				int starNumber = 1;
				int i = 0;
				int starCount = this._starSprites.Length;
				while (i < starCount)
				{
					// The star at 1-based position starNumber shows when it is within Stars, so
					// with 3 sprites and Stars = 2 the first two show and the third hides; a null
					// progress hides all of them.
					bool active = this._levelProgress != null && starNumber <= this._levelProgress.Stars;
					NGUITools.SetActive(this._starSprites[i].gameObject, active);
					starNumber++;
					i++;
				}
			}
		}

		private string GetGoalName(LevelGoal goal)
		{
			switch (goal)
			{
			case LevelGoal.Animal:
				return ScriptLocalization.Get("Common/Goal/Animal");
			case LevelGoal.Boss:
				return ScriptLocalization.Get("Common/Goal/Boss");
			case LevelGoal.Cages:
				return ScriptLocalization.Get("Common/Goal/Cages");
			case LevelGoal.Nest:
				return ScriptLocalization.Get("Common/Goal/Nest");
			// Goals without a localized name give an empty label.
			default:
				return string.Empty;
			}
		}

		private void Awake()
		{
			// The close and play handlers are added to any existing ones, while the connect
			// button's onClick is replaced.
			UIEventListener.Get(this._closeButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.CloseButtonOnClick);
			UIEventListener.Get(this._playButton.gameObject).onClick += new UIEventListener.VoidDelegate(this.PlayButtonOnClick);
			UIEventListener.Get(this._connectFBButton.gameObject).onClick = new UIEventListener.VoidDelegate(this.ConnectFBButtonOnClick);
		}

		private void CloseButtonOnClick(GameObject go)
		{
			// Close hides first and reports at once, without waiting for hiding to finish as Play
			// does.
			this.Hide();
			if (this.CloseButtonClicked != null)
			{
				this.CloseButtonClicked();
			}
		}

		public void ConnectFBButtonOnClick(GameObject go)
		{
			if (this.ConnectFBButtonClicked != null)
			{
				this.ConnectFBButtonClicked();
			}
		}

		private void ConnectFBButtonOnClick()
		{
			if (this.ConnectFBButtonClicked != null)
			{
				this.ConnectFBButtonClicked();
			}
		}

		private void OnActiveBtnConnect(bool val)
		{
			NGUITools.SetActive(this._connectFBButton.gameObject, val);
		}

		private void PlayButtonOnClick(GameObject go)
		{
			// The flag defers PlayButtonClicked to AfterHide.
			this._playClick = true;
			this.Hide();
		}

		public override void OnBackButtonClicked()
		{
			this.Hide();
			if (this.CloseButtonClicked != null)
			{
				this.CloseButtonClicked();
			}
		}

		private void OnDestroy()
		{
		}

		public override void BeforeShow()
		{
			PermanentSingleton<ADController>.Instance.HideBanner(false);
			NGUITools.SetActive(base.gameObject, true);
			base.BeforeShow();
			this.btnContainer.Reposition();
			this.btnContainer.repositionNow = true;
			// The connect button is offered only while not logged in to Facebook.
			this.OnActiveBtnConnect(!global::Facebook.Unity.FB.IsLoggedIn);
			LeaderboardView leaderboardView = Singleton<UIController>.Instance.Get<LeaderboardView>();
			if (leaderboardView != null)
			{
				LeaderboardView leaderboardView2 = leaderboardView;
				LeaderboardView.ViewParam viewParam = new LeaderboardView.ViewParam();
				viewParam.level = this.Level.LevelID;
				leaderboardView2.Show(viewParam);
			}
		}

		public override void AfterShow()
		{
			base.AfterShow();
			if (this._levelProgress != null)
			{
				CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogLevelPresented(this._levelProgress.LevelNumber);
			}
			// Repositions the grid whenever the loading view changes while the popup is shown;
			// BeforeHide removes this listener.
			GEvents.AddListener<GE_Common.ChangeShowLoading>(this.OnChangeStateLoadingView);
			this.btnContainer.Reposition();
			this.btnContainer.repositionNow = true;
		}

		private void OnChangeStateLoadingView(GE_Common.ChangeShowLoading data)
		{
			this.btnContainer.Reposition();
			this.btnContainer.repositionNow = true;
		}

		public override void BeforeHide()
		{
			GEvents.RemoveListener<GE_Common.ChangeShowLoading>(this.OnChangeStateLoadingView);
			base.BeforeHide();
			LeaderboardView leaderboardView = Singleton<UIController>.Instance.Get<LeaderboardView>();
			if (leaderboardView != null)
			{
				leaderboardView.Hide();
			}
		}

		public override void AfterHide()
		{
			base.AfterHide();
			// Kills tweens that target this object and completes them, so it is left in their
			// final state before being deactivated.
			DOTween.Kill(base.gameObject, true);
			NGUITools.SetActive(base.gameObject, false);
			PermanentSingleton<ADController>.Instance.ShowBanner(true);
			// The flag is cleared before the callback, so a later close does not repeat the play
			// action.
			if (this._playClick && this.PlayButtonClicked != null)
			{
				this._playClick = false;
				this.PlayButtonClicked();
			}
			if (this.AfterHideAction != null)
			{
				this.AfterHideAction();
			}
		}

		private void OnEnable()
		{
			// Listens only while enabled; a Facebook connect hides the connect button.
			GEvents.AddListener<GE_Common.ConnectToFacebook>(this.OnConnectToFB);
		}

		private void OnDisable()
		{
			GEvents.RemoveListener<GE_Common.ConnectToFacebook>(this.OnConnectToFB);
		}

		private void OnConnectToFB(GE_Common.ConnectToFacebook data)
		{
			this.OnActiveBtnConnect(false);
			Debug.LogFormat("[LoadOutView] - OnConnectToFB - OK", new object[0]);
		}
	}
}
