/*
 * Runs one level update per app start. Awake schedules it from a stored hour count, and Init
 * builds LuStateManager. When that has fetched the change log, the pending ids go to LuDownloader,
 * and each finished id is removed from the saved list.
 */
using UnityEngine;

namespace CalveVel.LeveUpdater
{
	public sealed class LuController : MonoBehaviour, ILuController
	{
		private ILuStateManager _stateManager;
		private bool _enableLog = false;

		public void Init()
		{
			if (_enableLog)
			{
				Debug.LogFormat("LUController init");
			}
			_stateManager = new LuStateManager();
			_stateManager.Init(this, StateManagerInitComplete);
		}

		private void StateManagerInitComplete()
		{
			if (_enableLog)
			{
				Debug.LogFormat("LUController.StateManagerInitComplete");
			}

			var levels = _stateManager.GetLevelsList();

			if (levels != null && levels.Count > 0)
			{
				if (_enableLog)
				{
					Debug.LogFormat("levelsUpdList has {0} items", levels.Count);
				}

				var downloader = new LuDownloader();
				downloader.Init(this);
				downloader.GetLevels(levels, LevelLoaded, null);
			}
		}

		private void LevelLoaded(string levelId)
		{
			if (_enableLog)
			{
				Debug.LogFormat("LUController.LevelLoaded({0})", levelId);
			}
			_stateManager.UpdateLevelsList(levelId);
		}

		private void Awake()
		{
			if (_enableLog)
			{
				Debug.LogFormat("LUController.Awake");
			}
			// Keeps the updater alive across scene loads, so the coroutines the state manager and
			// downloader start on it keep running.
			DontDestroyOnLoad(this);
			SceduleInit();
		}

		private void SceduleInit()
		{
			// Whole hours since DateTime.MinValue. The first run only stores it. Later runs update
			// whenever the clock has not gone back: stored 100 and now 103 gives delta 3, so Init
			// runs.
			var curTime = (int)(System.DateTime.Now - System.DateTime.MinValue).TotalHours;
			if (PlayerPrefs.HasKey(LuConsts.TIMER_KEY))
			{
				var delta = curTime - PlayerPrefs.GetInt(LuConsts.TIMER_KEY);
				if (_enableLog)
				{
					Debug.LogFormat("LUController has stored TIMER KEY, current delta = {0}", delta);
				}

				if (delta >= 0)
				{
					PlayerPrefs.SetInt(LuConsts.TIMER_KEY, curTime);
					Init();
				}
			}
			else
			{
				if (_enableLog)
				{
					Debug.LogFormat("LUController has NO stored TIMER KEY, set {0}", curTime);
				}

				PlayerPrefs.SetInt(LuConsts.TIMER_KEY, curTime);
			}
		}
	}
}
