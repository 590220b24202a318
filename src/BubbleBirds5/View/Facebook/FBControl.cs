/*
 * Shows a level's leaderboard in a fixed set of score rows, with a loading indicator while data is
 * pending. SetPlayerData binds the current profile user and the level ID, then CurrentUserOnChange
 * reports a GetLeaderboard request; its completion runs OnLoadLeaderboard and then SetHighScores.
 * The user's Change event sends the same request again, so the table is refreshed when the user
 * changes. A counter keeps the loading indicator up while requests are outstanding, and a
 * destroyed flag stops late replies from touching the rows.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Leaderboard;
using BubbleBirds5.Leaderboard;
using BubbleBirds5.Model;
using UnityEngine;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.HighScores;
using CalveVel.Profile.Progress;
using CalveVel.Users;

namespace BubbleBirds5.View.Facebook
{
	public class FBControl : MonoBehaviour
	{
		public event Action ConnectFBButtonClicked;

		public event Action<bool> onNeedActiveConnect;

		private void Awake()
		{
			this._destroyed = false;
		}

		/// <summary>
		/// Starts a network check with no callbacks before raising ConnectFBButtonClicked.
		/// </summary>
		public void ConnectFBButtonOnClick(GameObject go)
		{
			PermanentSingleton<XSFNetworkManager>.Instance.CheckNetworkState(null, null);
			if (this.ConnectFBButtonClicked != null)
			{
				this.ConnectFBButtonClicked();
			}
		}

		private void OnEnable()
		{
			this._isAlreadySetup = false;
		}

		private void SetHighScores(HighScoresTable highScores)
		{
			this.SetWiFiLoadingState(false);
			if (highScores == null)
			{
				return;
			}
			if (this._destroyed)
			{
				return;
			}
			this._isAlreadySetup = true;
			this.Clear();
			IEnumerator<IHighScoreResult> enumerator = highScores.GetResults().GetEnumerator();
			enumerator.Reset();
			// Rows are filled in order until either the rows or the results run out, and rows
			// without a result stay hidden by Clear; e.g. 5 rows and 3 results show 3 rows. The
			// row whose user ID matches the current user is marked Active.
			foreach (PlayerScoresControl playerScoresControl in this._playerScoresControls)
			{
				if (!enumerator.MoveNext())
				{
					break;
				}
				NGUITools.SetActive(playerScoresControl.gameObject, true);
				playerScoresControl.HighScoreResult = enumerator.Current;
				playerScoresControl.Active = (this._currentUser != null && this._currentUser.Info.ID == enumerator.Current.User.Info.ID);
			}
		}

		/// <summary>
		/// Supplies the level ID used by each later request and moves the Change subscription from
		/// the previously bound user.
		/// </summary>
		public void SetPlayerData(string levelID)
		{
			if (this._currentUser != null)
			{
				this._currentUser.Change -= this.CurrentUserOnChange;
			}
			this._currentUser = PermanentSingleton<ProfileController>.Instance.Current.User;
			this._levelID = levelID;
			if (this._currentUser != null)
			{
				this._currentUser.Change += this.CurrentUserOnChange;
			}
			this.Clear();
			this.CurrentUserOnChange(this._currentUser);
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

		public void CurrentUserOnChange(User userData)
		{
			// Any non-null, non-anonymous user counts as connected, and onNeedActiveConnect
			// receives the inverse.
			this._fbUserConnect = (userData != null && userData.Type != UserType.Anonymus);
			SetWiFiLoadingState(true);
			GetLeaderboard getLeaderboard = new GetLeaderboard();
			getLeaderboard.idLevel = _levelID;
			getLeaderboard.onCompleted = this.OnLoadLeaderboard;
			// Expired leaderboard data is accepted when a GameViewController singleton exists.
			getLeaderboard.useExpiredLeaderboard = Singleton<GameViewController>.Exist;
			GEvents.Report(getLeaderboard, null);
			if (this.onNeedActiveConnect != null)
			{
				this.onNeedActiveConnect(!this._fbUserConnect);
			}
		}

		private void OnLoadLeaderboard(DataCashLeaderboard data)
		{
			SetWiFiLoadingState(false);
			SetHighScores(data.table);
		}

		/// <summary>
		/// Counts pending loads: true adds one, false subtracts one, and the count is clamped at
		/// zero. For example, one request goes from 0 to 1 and shows the indicator;
		/// OnLoadLeaderboard takes it to 0 and shows the table; the second decrement in
		/// SetHighScores would give -1 and is clamped to 0.
		/// </summary>
		public void SetWiFiLoadingState(bool state)
		{
			this._loadingCounter += ((!state) ? -1 : 1);
			if (this._loadingCounter < 0)
			{
				this._loadingCounter = 0;
			}
			if (this._loadingCounter == 0)
			{
				NGUITools.SetActive(this._loading, false);
				if (this._playerScoresTable != null)
				{
					NGUITools.SetActive(this._playerScoresTable, true);
				}
			}
			else if (!NGUITools.GetActive(this._loading))
			{
				// The table is hidden and the indicator shown only on the step into loading, while
				// the indicator is not already active.
				if (this._playerScoresTable != null)
				{
					NGUITools.SetActive(this._playerScoresTable, false);
				}
				if (this._loading != null)
				{
					NGUITools.SetActive(this._loading, true);
				}
			}
		}

		private void OnDestroy()
		{
			if (this._currentUser != null)
			{
				this._currentUser.Change -= this.CurrentUserOnChange;
			}
			this._destroyed = true;
		}

		[SerializeField]
		private GameObject _playerScoresTable;
		[SerializeField]
		private GameObject _loading;
		private int _loadingCounter;
		[SerializeField]
		private PlayerScoresControl[] _playerScoresControls;
		private User _currentUser;
		private ILevelProgress _levelProgress;
		private string _levelID;
		private bool _destroyed;
		private bool _fbUserConnect;
		private bool _isAlreadySetup;
		private bool _oldReachability;
	}
}
