/*
 * Decides when to offer the rate-us popup and tracks whether the player probably rated. Init
 * collects the level numbers that start each location after the first and subscribes the view's
 * buttons. IsRateUsRequired then checks PlayerPrefs and the current level, and Show stores the
 * caller's actions and records today's day number. Pressing rate opens the store page after a
 * short delay, and the next pause and resume of the app decide whether it counts as rated.
 */
using System;
using BubbleBirds5.View.Settings;
using BubbleBirds5.Logger;
using System.Collections.Generic;
using System.Collections;
using CalveVel.Helpers.Singleton;
using System.Linq;
using UnityEngine;
using BubbleBirds5.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using BubbleBirds5.Controller.Game;
using CalveVel.Helpers.Time;
using Melteria.Logger.Logic.LogProvider;


namespace Controller.Game
{

    /// <summary>
    /// Класс отвечает за RateUs попап
    /// </summary>
	public class RateUsController : MonoBehaviour
	{
		/// <summary>
		/// Being away from the app for more than 20 seconds after pressing rate counts as having
		/// rated.
		/// </summary>
		private const int SecondsForRating = 20;
		/// <summary>
		/// Only the presence of this key is checked, so its stored value carries no meaning.
		/// </summary>
		private const string IsRatedKey = "IsRatedAlready";
		private const string ShowTimeKey = "RateUsShowTime";

		[SerializeField] 
		private RateUsView _rateUsView;
		
		private int[] _firstLocationLevels;

		private Action _storedContinueAction;
		private Action _storedLaterAction;
		private bool _rateUsStarted;
		private DateTime _rateUsStartTime;
		private CustomLogProvider _logger;
		
		public void Init()
		{
			_logger = PermanentSingleton<LoggerController>.Instance.Logger;
			_logger.LogFormat(this, "Init");
			if (_firstLocationLevels == null)
			{
				// Location 0 is skipped: with locations starting at levels 1, 31 and 61, the array
				// holds 31 and 61.
				_firstLocationLevels = new int[LocationDataBase.Instance.LocationsDatas.Count - 1];
				for(int i=1; i<LocationDataBase.Instance.LocationsDatas.Count; i++)
				{
					_firstLocationLevels[i-1] = LocationDataBase.Instance.LocationsDatas[i].LevelIndexStart;
				}
			}

			if (_rateUsView != null)
			{
				// Removing before adding keeps a single subscription if Init runs more than once.
				_rateUsView.LaterButtonClicked -= RateUsViewLaterButtonClicked;
				_rateUsView.LaterButtonClicked += RateUsViewLaterButtonClicked;
				
				_rateUsView.RateButtonClicked -= RateUsViewRateButtonClicked;
				_rateUsView.RateButtonClicked += RateUsViewRateButtonClicked;
			}
		}

		// Нужно ли показывать RateUs попап
		public bool IsRateUsRequired()
		{
			bool res = false;
			// The day number is whole days of server-localized time since DateTime.MinValue. Shown
			// on day N, the popup qualifies again on day N+1, and never once the rated key exists.
			if (!PlayerPrefs.HasKey(IsRatedKey) && (!PlayerPrefs.HasKey(ShowTimeKey)
				|| (int)(PermanentSingleton<TimeManager>.Instance.LocalizeSeverTime.Subtract(DateTime.MinValue).TotalDays) > PlayerPrefs.GetInt(ShowTimeKey)))
			{
				var currLevel = PermanentSingleton<LevelController>.Instance.CurrentLevel;
				// Qualifies only on the first level of a location other than the first.
				res = _firstLocationLevels.Contains(currLevel.LevelNumber);
			}
			_logger.LogFormat(this, "IsRateUsRequired = {0}", res);
			return res;
		}

		// Открывает RateUs попап
		public void Show(Action continueAction, Action laterAction)
		{
			_logger.LogFormat(this, "Show");
			_storedContinueAction = continueAction;
			_storedLaterAction = laterAction;
			PlayerPrefs.SetInt(ShowTimeKey, (int)(PermanentSingleton<TimeManager>.Instance.LocalizeSeverTime.Subtract(DateTime.MinValue).TotalDays));
			_rateUsView.Show();
		}

		private void RateUsViewLaterButtonClicked()
		{
			_logger.LogFormat(this, "RateUsViewLaterButtonClicked");
			if (_storedLaterAction != null)
			{
				_storedLaterAction.Invoke();
			}
		}

		private void RateUsViewRateButtonClicked()
		{
			_logger.LogFormat(this, "RateUsViewRateButtonClicked");
			StartCoroutine(RateUsProcess());
		}
		
		System.Collections.IEnumerator RateUsProcess()
		{  
			yield return new WaitForSeconds(0.1f);
			// Set before the URL opens so the pause caused by leaving for the store is handled by
			// OnApplicationPause.
			_rateUsStarted = true;
			Application.OpenURL("http://play.google.com/store/apps/details?id=com.melteria.bbv");
			if (_storedContinueAction != null)
			{
				// The continue action runs right after the store is opened, not when the player
				// comes back.
				_storedContinueAction.Invoke();
			}
		}
		
		private void OnApplicationPause(bool pauseStatus)
		{
			// Pausing records when the player left. The following resume measures the absence and
			// clears the flag, so only one round trip is judged.
			if (_rateUsStarted && pauseStatus == true)
			{
				_rateUsStartTime = DateTime.Now;
			}
			else if (_rateUsStarted && pauseStatus == false)
			{
				_rateUsStarted = false;
				var pauseTime = DateTime.Now - _rateUsStartTime;
				if (pauseTime.TotalSeconds > SecondsForRating)
				{
					_logger.LogFormat(this, "set is rated!");
					PlayerPrefs.SetInt(IsRatedKey, 0);
				}
			}
		}

		private void OnDisable()
		{
			if (_rateUsView != null)
			{
				_logger.LogFormat(this, "OnDisable");
				_rateUsView.LaterButtonClicked -= RateUsViewLaterButtonClicked;
				_rateUsView.RateButtonClicked -= RateUsViewRateButtonClicked;
			}
		}
	}
}
