/*
 * Loads one audio clip at a time, either from Resources for a fixed set of names or from an asset
 * bundle file under the persistent Data/Audio folder, and hands it to the caller's callback. A
 * request for the clip already loading just adds its callback. A request for a different clip
 * replaces any waiting request, whose callback gets null, and aborts the current load; the new
 * load starts once the current one ends. Each load runs alongside a timeout coroutine that aborts
 * it after five seconds of real time. Every path ends in InvokeCallback, which delivers the clip
 * only if fully loaded, unloads the bundle, resets state and runs any pending follow-up.
 */
namespace BubbleBirds5.Model
{
	using System.Collections;
	using System.IO;
	using System.Linq;

	using UnityEngine;

	using Melteria.Logger.Logic.LogProvider;

	using BubbleBirds5.Logger;

	using CalveVel.Helpers.Singleton;
	using CalveVel.Controller;
	using System;

	public class AudioLoader : Singleton<AudioLoader>
	{
		private const float GET_CLIP__DISPOSE_TIMEOUT = 5;
		/// <summary>
		/// Clip names loaded from Resources/Audio instead of from a bundle file.
		/// </summary>
		private readonly string[] _audioResources = new[] { "Outtro", "ST_location_1", "ST_map_1" };

		/// <summary>
		/// Follow-up run by InvokeCallback after an abort: ProcessNextItem when a new clip replaced
		/// the current one, null for a timeout.
		/// </summary>
		private Action _abortRequestComplete;
		private CustomLogProvider _logger;
		/// <summary>
		/// Last loaded clip; kept after a load so a repeat request for the same name is served
		/// without reloading.
		/// </summary>
		private AudioClip _requestedClip;
		private State _currentState;
		private AssetBundleCreateRequest _reqLoadBundle;
		/// <summary>
		/// Set by InvokeCallback to tell the timeout coroutine to end quietly.
		/// </summary>
		private bool _stopDisposeRunning;
		private Coroutine _disposeCoroutine;
		/// <summary>
		/// Read by every wait loop, so an abort ends the load on its next frame and falls through
		/// to InvokeCallback.
		/// </summary>
		private bool _isAborted;
		private RequestItem _currentItem;
		/// <summary>
		/// At most one waiting request; a newer one replaces it.
		/// </summary>
		private RequestItem _nextItem;

		/// <summary>
		/// Must be called before GetClip, because every method logs through _logger.
		/// </summary>
		public void Initialize()
		{
			_logger = LoggerController.Instance.Logger;
		}

		public void GetClip(string clipName, Action<AudioClip> clipReceivedCallback, bool showLoading)
		{
			_logger.LogFormat(this, "GetClip({0}, {1})", clipName, showLoading);

			if (_currentState == State.Load)
			{
				if (!_currentItem.ClipName.Equals(clipName))
				{
					// The replaced waiting request is answered with null before it is overwritten.
					if (_nextItem != null && _nextItem.ClipReceivedCallback != null)
					{
						_nextItem.ClipReceivedCallback(null);
					}

					_logger.LogFormat(this, "{0} loading in progress.. Abort and start a new one", _currentItem.ClipName);

					_nextItem = new RequestItem(clipName, clipReceivedCallback, showLoading);

					AbortCurrentRequest(ProcessNextItem);
				}
				else
				{
					_logger.LogFormat(this, "{0} loading in progress already.. return", clipName);
					// Same clip already loading: the extra callback is chained onto the current
					// one instead of starting a second load.
					_currentItem.ClipReceivedCallback += clipReceivedCallback;
				}
			}
			else
			{
				_currentItem = new RequestItem(clipName, clipReceivedCallback, showLoading);
				ProcessCurrentItem();
			}
		}

		private void ResetVars()
		{
			_logger.LogFormat(this, "Reset wars");

			_isAborted = false;
			_currentState = State.Wait;
			_abortRequestComplete = null;
		}

		private void ProcessNextItem()
		{
			_logger.LogFormat(this, "Process next item");

			_currentItem = _nextItem;

			ProcessCurrentItem();
		}

		private void ProcessCurrentItem()
		{
			_logger.LogFormat(this, "Process current item");

			ResetVars();

			if (_currentItem.ShowLoading)
			{
				LoadingController.Instance.Show("AudioLoader", "GetClip");
			}

			// Cache hit: a clip with the requested name from the last load is delivered at once.
			if (_requestedClip != null && _requestedClip.name.Equals(_currentItem.ClipName))
			{
				_logger.LogFormat(this, "{0} loaded, invoke callback", _currentItem.ClipName);
				InvokeCallback();
			}
			else
			{
				_currentState = State.Load;
				_requestedClip = null;

				string filesPath = string.Format("{0}/Data/Audio/", UnityEngine.Application.persistentDataPath);

				_logger.LogFormat(this, "[{0}] start download audio, _currentItem.ClipName: {1}", GetType().Name, _currentItem.ClipName);

				_stopDisposeRunning = false;
				// The timeout starts before the load, so a load that never finishes is aborted
				// after GET_CLIP__DISPOSE_TIMEOUT seconds.
				_disposeCoroutine = StartCoroutine(DisposeCurrentRequest(GET_CLIP__DISPOSE_TIMEOUT));
				StartCoroutine(LoadAudio(string.Format("{0}{1}", filesPath, _currentItem.ClipName)));
			}
		}

		private IEnumerator LoadAudio(string bundlePath)
		{
			_logger.LogFormat(this, "Load {0}", bundlePath);

			if (_audioResources.Contains(_currentItem.ClipName))
			{
				// Resources.Load returns at once; the loop then waits for the audio data itself
				// unless the load is aborted.
				_requestedClip = Resources.Load<AudioClip>(string.Format("Audio/{0}", _currentItem.ClipName));

				while (!_isAborted && _requestedClip.loadState != AudioDataLoadState.Loaded)
				{
					yield return null;
				}

				InvokeCallback();
			}
			else
			{
				// Waits for Unity's Caching system to report ready before opening the file.
				while (!Caching.ready && !_isAborted)
				{
					yield return new WaitForEndOfFrame();
				}

				if (File.Exists(bundlePath))
				{
					_reqLoadBundle = AssetBundle.LoadFromFileAsync(bundlePath);

					while (!_isAborted && _reqLoadBundle != null && !_reqLoadBundle.isDone)
					{
						yield return null;
					}

					ProcessRequestResponse();
				}
				else
				{
					// A missing file delivers nothing: _requestedClip is null, so InvokeCallback
					// skips the caller's callback.
					InvokeCallback();
				}
			}
		}

		private void ProcessRequestResponse()
		{
			if (!_isAborted && _reqLoadBundle != null && _reqLoadBundle.assetBundle != null)
			{
				StartCoroutine(GetAssetFromBundle());
			}
			else
			{
				_logger.LogFormat(this, "ProcessRequestResponse error/abort - invoke callbacks");
				InvokeCallback();
			}
		}

		private IEnumerator GetAssetFromBundle()
		{
			_logger.LogFormat(this, "GetAssetFromBundle: {0} _isAborted: {1} _reqLoadBundle.assetBundle: {2}", _currentItem.ClipName, _isAborted, _reqLoadBundle.assetBundle.name);

			AssetBundleRequest request = _reqLoadBundle.assetBundle.LoadAssetAsync(_currentItem.ClipName, typeof(AudioClip));

			while (!_isAborted && request != null && !request.isDone)
			{
				yield return null;
			}

			_logger.LogFormat(this, "GetAssetFromBundle end load resource {0} _isAborted: {1}", _currentItem.ClipName, _isAborted);

			if (!_isAborted && request != null && request.isDone)
			{
				_requestedClip = request.asset as AudioClip;

				if (_requestedClip != null)
				{
					_logger.LogFormat(this, "GetAssetFromBundle: {0} loaded _isAborted: {1}", _currentItem.ClipName, _isAborted);
					// LoadAudioData starts loading sample data, and the loop waits for Loaded so
					// the callback receives a playable clip.
					_requestedClip.LoadAudioData();

					while (!_isAborted && _requestedClip.loadState != AudioDataLoadState.Loaded)
					{
						yield return null;
					}
				}
			}
			
			_logger.LogFormat(this, "GetAssetFromBundle: {0} complete!!! _isAborted: {1}", _currentItem.ClipName, _isAborted);
			InvokeCallback();
		}

		private IEnumerator DisposeCurrentRequest(float timeout)
		{
			var startTime = Time.realtimeSinceStartup;
			_logger.LogFormat(this, "DisposeCurrentRequest started");

			while (!_stopDisposeRunning && (Time.realtimeSinceStartup - startTime) < timeout)
			{
				yield return null;
			}

			_logger.LogFormat(this, "DisposeCurrentRequest stopped; _stopDisposeRunning = {0}", _stopDisposeRunning);

			if (_stopDisposeRunning)
			{
				yield break;
			}

			// Timeout reached: abort with no follow-up.
			AbortCurrentRequest(null);
		}

		private void AbortCurrentRequest(Action abortRequestComplete)
		{
			_abortRequestComplete = abortRequestComplete;
			_logger.LogFormat(this, "ABORT!");
			_isAborted = true;
			// Clearing the clip makes InvokeCallback skip the caller's callback for an aborted
			// load.
			_requestedClip = null;
		}

		private void InvokeCallback()
		{
			_stopDisposeRunning = true;
			_logger.LogFormat(this, "InvokeCallback!!");

			if (_disposeCoroutine != null)
			{
				StopCoroutine(_disposeCoroutine);
				_disposeCoroutine = null;
			}

			if (_currentItem.ShowLoading)
			{
				LoadingController.Instance.Hide("AudioLoader", "GetClip");
			}

			AudioClip clipForCallback;

			// The callback runs only if a clip exists and the callback's owner has not been
			// destroyed; a clip whose data is not yet Loaded is passed as null.
			if (_requestedClip != null && _currentItem.ClipReceivedCallback != null && !_currentItem.ClipReceivedCallback.Target.Equals(null))
			{
				clipForCallback = _requestedClip;

				if (_requestedClip.loadState != AudioDataLoadState.Loaded)
				{
					clipForCallback = null;
				}

				_currentItem.ClipReceivedCallback(clipForCallback);
			}

			if (_reqLoadBundle != null && _reqLoadBundle.assetBundle != null)
			{
				_reqLoadBundle.assetBundle.Unload(false);
			}

			_currentItem = null;

			// The follow-up is copied before ResetVars clears it, then run last so ProcessNextItem
			// starts from a reset Wait state.
			Action abortRequestComplete = _abortRequestComplete;

			ResetVars();

			if (abortRequestComplete != null)
			{
				abortRequestComplete();
			}
		}

		private enum State
		{
			Wait,
			Load
		}
	}

	/// <summary>
	/// Holds one clip request; the callback is settable so GetClip can chain further callbacks for
	/// the same clip.
	/// </summary>
	class RequestItem
	{
		public RequestItem(string clipName, Action<AudioClip> clipReceivedCallback, bool showLoading)
		{
			ClipName = clipName;
			ClipReceivedCallback = clipReceivedCallback;
			ShowLoading = showLoading;
		}

		public string ClipName { get; private set; }
		public Action<AudioClip> ClipReceivedCallback { get; set; }
		public bool ShowLoading { get; private set; }
	}
}
