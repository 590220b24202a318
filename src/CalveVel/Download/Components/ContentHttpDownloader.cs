/*
 * Runs one download at a time, with _state tracking Run, Pause, Abort, Error or Complete. LoadFile
 * resolves the URL, stores both callbacks and starts the Download coroutine. Download streams the
 * response into the local file and polls the request once per frame. Pause and Abort share
 * StopTransfer, which stops the coroutine before aborting the request.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.XSF;

namespace CalveVel.Download.Components
{
	/// <summary>
	/// Downloads one file into a local path on a coroutine, reporting progress each frame and the
	/// end state with analytics info (duration, result, progress, description). A link without a
	/// scheme is a path on the XSF server. Pause stops the transfer; Resume starts it again from
	/// the beginning.
	/// </summary>
	internal sealed class ContentHttpDownloader : MonoBehaviour, IContentHttpDownloader
	{
		private string _url;
		private string _localUrl;
		private Action<float> _progressCallback;
		private Action<DownloadStatusEnum, object> _completeCallback;
		private UnityWebRequest _request;
		private DownloadStatusEnum _state = DownloadStatusEnum.Init;

		public void LoadFile(string url, string localUrl, Action<float> progressCallback = null, Action<DownloadStatusEnum, object> completeCallback = null)
		{
			_url = url.Contains("://") ? url : string.Format("{0}/{1}", XSFHttpConsts.XSF_URL, url);
			_localUrl = localUrl;
			_progressCallback = progressCallback;
			_completeCallback = completeCallback;
			StartCoroutine(Download());
		}

		public void Pause()
		{
			if (_state == DownloadStatusEnum.Run)
			{
				_state = DownloadStatusEnum.Pause;
				StopTransfer();
			}
		}

		public void Resume()
		{
			// Resume uses the stored URL, path and callbacks, and the new request starts the file
			// over from zero.
			if (_state == DownloadStatusEnum.Pause)
			{
				StartCoroutine(Download());
			}
		}

		public void Abort()
		{
			// Abort sets its state even when nothing is running, and because the coroutine is
			// stopped, the complete callback is not called.
			_state = DownloadStatusEnum.Abort;
			StopTransfer();
		}

		private void StopTransfer()
		{
			// Stopping the coroutine first keeps its loop from reading a request that is about to
			// be disposed.
			StopAllCoroutines();
			if (_request != null)
			{
				_request.Abort();
				_request.Dispose();
				_request = null;
			}
		}

		private IEnumerator Download()
		{
			_state = DownloadStatusEnum.Run;
			var started = Time.realtimeSinceStartup;
			var folder = Path.GetDirectoryName(_localUrl);
			// GetDirectoryName gives an empty string for a bare file name, and in that case there
			// is no folder to create.
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
			}

			// Setting removeFileOnAbort makes the handler delete the partial file when Pause or
			// Abort aborts the request.
			_request = new UnityWebRequest(_url)
			{
				method = UnityWebRequest.kHttpVerbGET,
				downloadHandler = new DownloadHandlerFile(_localUrl) { removeFileOnAbort = true }
			};
			_request.SendWebRequest();
			while (!_request.isDone)
			{
				if (_progressCallback != null)
				{
					_progressCallback(_request.downloadProgress);
				}

				yield return null;
			}

			// The error flags and text are read before Dispose, because the request cannot be used
			// after it is disposed.
			var failed = _request.isNetworkError || _request.isHttpError;
			var error = _request.error;
			_request.Dispose();
			_request = null;

			// A failed request can still leave a file at the path, so it is removed and no partial
			// content stays behind.
			if (failed && File.Exists(_localUrl))
			{
				File.Delete(_localUrl);
			}

			_state = failed ? DownloadStatusEnum.Error : DownloadStatusEnum.Complete;
			if (!failed && _progressCallback != null)
			{
				// The polling loop ends as soon as isDone is set, so without this call the last
				// progress reported could be below 1.
				_progressCallback(1f);
			}

			// Duration is in seconds with two decimals; for example, 3.456 becomes "3.46".
			var info = new Hashtable
			{
				{ "duration", (Time.realtimeSinceStartup - started).ToString("0.00") },
				{ "result", _state.ToString() },
				{ "progress", failed ? "0" : "1" },
				{ "description", failed ? error ?? string.Empty : string.Empty }
			};

			if (_completeCallback != null)
			{
				_completeCallback(_state, info);
			}
		}
	}
}
