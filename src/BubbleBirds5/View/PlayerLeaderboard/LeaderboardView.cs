/*
 * Window that slides a per-level leaderboard up from below. It requests the data through a
 * GetLeaderboard global event and fills a fixed set of row controls from the returned table. The
 * level comes from the window parameters, then the current level, then the profile's last level
 * progress, with "Level 1" as the final fallback. While loading, an indicator replaces the rows,
 * and the completion callback swaps them back. A Facebook connect event triggers a reload, and the
 * hide slide deactivates the window when it ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.HighScores;
using CalveVel.Profile.Progress;
using CalveVel.Users;
using UnityEngine;
using Assets.Scripts.View.Window;
using BubbleBirds5.Controller;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using GE_Common = BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Leaderboard;
using BubbleBirds5.Leaderboard;
using BubbleBirds5.View.Facebook;

namespace BubbleBirds5.View.PlayerLeaderboard
{
	public class LeaderboardView : BaseWindow<LeaderboardView.ViewParam>
	{
		[SerializeField]
		private Transform _objLeaderboard;

		[SerializeField]
		private float _heightLeaderboard;

		[SerializeField]
		private float _speedAnimLeaderboard;

		[SerializeField]
		private GameObject _objScoresPlayers;

		[SerializeField]
		private GameObject _objIndictorLoading;

		[SerializeField]
		private PlayerScoresControl[] _playerScoresControls;

		private string IDCurrentLevel
		{
			get
			{
				// An empty string counts as unset, so the default parameter falls through to the
				// level sources below.
				if (Parameters != null && !string.IsNullOrEmpty(Parameters.level))
				{
					return Parameters.level;
				}
				if (PermanentSingleton<LevelController>.Instance.CurrentLevel != null)
				{
					return PermanentSingleton<LevelController>.Instance.CurrentLevel.ID;
				}
				ILevelProgress lastLevelProgress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();
				if (lastLevelProgress != null)
				{
					return lastLevelProgress.LevelID;
				}
				return "Level 1";
			}
		}

		private User OurUser
		{
			get
			{
				return PermanentSingleton<ProfileController>.Instance.Current.User;
			}
		}

		public LeaderboardView()
		{
		}

		public override void OnInit()
		{
			base.showDarkBack = false;
			// Subscribed for the window's whole lifetime, not per show, so a Facebook connect
			// reloads the table even while the window is hidden.
			GEvents.AddListener<GE_Common.ConnectToFacebook>(new EventsManager<GlobalEvent>.EventDelegate<GE_Common.ConnectToFacebook>(this.OnConnectToFB));
		}

		protected override void OnDestroyWindow()
		{
			GEvents.RemoveListener<GE_Common.ConnectToFacebook>(new EventsManager<GlobalEvent>.EventDelegate<GE_Common.ConnectToFacebook>(this.OnConnectToFB));
			base.OnDestroyWindow();
		}

		protected override void OnPreShowWindow(LeaderboardView.ViewParam data)
		{
			// Turns off the window's own show and hide animations and marks it as custom-animated,
			// because AnimShow and AnimHide move the panel instead.
			data.showWithAnim = false;
			data.hideWithAnim = false;
			data.isCustomAnim = true;
			this.AnimShow();
			this.UpdateLeaderboard();
		}

		protected override void OnBeforeHide()
		{
			this.AnimHide();
			base.OnBeforeHide();
		}

		private void AnimShow()
		{
			// Killing tweens by this target without completing them cancels a running hide, so its
			// OnComplete cannot deactivate the window mid-show.
			DOTween.Kill(this, false);
			// Starts the panel _heightLeaderboard below its rest spot. For example, with height
			// 600 it slides from y -600 to 0 over _speedAnimLeaderboard seconds.
			this._objLeaderboard.localPosition = new Vector3(0f, -this._heightLeaderboard, 0f);
			this._objLeaderboard.DOLocalMoveY(0f, this._speedAnimLeaderboard, false).SetEase(Ease.InOutQuad).SetTarget(this);
		}

		private void AnimHide()
		{
			DOTween.Kill(this, false);
			// DeactiveWindow runs only when this slide finishes. A later AnimShow kills it first.
			this._objLeaderboard.DOLocalMoveY(-this._heightLeaderboard, this._speedAnimLeaderboard, false).SetEase(Ease.InOutQuad).OnComplete(new TweenCallback(this.DeactiveWindow)).SetTarget(this);
		}

		private void SetActiveLoadingIndicator(bool val)
		{
			NGUITools.SetActive(this._objIndictorLoading, val);
			// The indicator and the rows are always shown exclusively of each other.
			NGUITools.SetActive(this._objScoresPlayers, !val);
		}

		private void OnConnectToFB(GE_Common.ConnectToFacebook data)
		{
			this.UpdateLeaderboard();
		}

		private void UpdateLeaderboard()
		{
			this.SetActiveLoadingIndicator(true);
			GetLeaderboard getLeaderboard = new GetLeaderboard();
			getLeaderboard.idLevel = this.IDCurrentLevel;
			getLeaderboard.onCompleted = new Action<DataCashLeaderboard>(this.OnLoadLeaderboard);
			getLeaderboard.useExpiredLeaderboard = false;
			// The result arrives through onCompleted, and the loading indicator stays visible
			// until then.
			GEvents.Report(getLeaderboard, null);
		}

		private void OnLoadLeaderboard(DataCashLeaderboard leaderboardData)
		{
			// If the table is null, SetHighScores returns early, but the indicator is still
			// hidden, leaving whatever rows were filled last.
			this.SetHighScores(leaderboardData.table);
			this.SetActiveLoadingIndicator(false);
		}

		private void Clear()
		{
			for (int i = 0; i < this._playerScoresControls.Length; i++)
			{
				if (this._playerScoresControls[i] != null)
				{
					NGUITools.SetActive(this._playerScoresControls[i].gameObject, false);
				}
			}
		}

		private void SetHighScores(HighScoresTable highScores)
		{
			if (highScores == null)
			{
				return;
			}
			this.Clear();
			IEnumerator<IHighScoreResult> enumerator = highScores.GetResults().GetEnumerator();
			enumerator.Reset();
			PlayerScoresControl[] playerScoresControls = this._playerScoresControls;
			// Rows are filled in order until either the rows or the results run out. For example,
			// 7 results and 10 rows show 7 rows, while 12 results show only the first 10.
			for (int i = 0; i < playerScoresControls.Length; i++)
			{
				PlayerScoresControl playerScoresControl = playerScoresControls[i];
				if (!enumerator.MoveNext())
				{
					break;
				}
				NGUITools.SetActive(playerScoresControl.gameObject, true);
				playerScoresControl.HighScoreResult = enumerator.Current;
				// Highlights the row whose user ID equals the current profile user's ID.
				playerScoresControl.Active = (this.OurUser != null && this.OurUser.Info.ID == enumerator.Current.User.Info.ID);
			}
			// Every row is refreshed, including the rows that Clear just hid.
			this.RefreshScores();
		}

		private void RefreshScores()
		{
			PlayerScoresControl[] playerScoresControls = this._playerScoresControls;
			for (int i = 0; i < playerScoresControls.Length; i++)
			{
				playerScoresControls[i].RefreshUI();
			}
		}

		public class ViewParam : DefaultWindowParam
		{
			/// <summary>
			/// Empty by default, which makes IDCurrentLevel fall back to the current or last played
			/// level.
			/// </summary>
			public string level = string.Empty;

			public ViewParam()
			{
			}
		}
	}
}
