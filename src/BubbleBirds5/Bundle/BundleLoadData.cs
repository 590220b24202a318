/*
 * Loads one asset bundle from local storage and serves every queued asset request from it.
 * Download opens the file asynchronously. If the file is missing, it asks ContentController to
 * fetch it; on success it restarts, and on failure it shows an error dialog that can retry. After
 * the bundle opens, LoadAssetForRequest resolves queued requests one at a time, reports each
 * through the completion callback, then unloads the bundle and moves to complete. State changes go
 * to the change callback so AssetBundleLoader can destroy finished loaders, and its periodic
 * CheckRequestState calls drive RestartLoadBundle when progress stalls.
 */
namespace BubbleBirds5.Bundle
{
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;
	using BubbleBirds5.View.Helpers;

	using Melteria.Logger;
	using Melteria.Logger.Logic.LogProvider;

	using CalveVel.Helpers.Singleton;
	using CalveVel.Download;
	using CalveVel.Download.Model;

	using System;
	using I2.Loc;
	using System.IO;

	public sealed class BundleLoadData : MonoBehaviour
	{
		private string _nameBundle = string.Empty;
		/// <summary>
		/// Pending requests in arrival order; LoadAssetForRequest always takes index 0.
		/// </summary>
		private List<IRequestLoadAsset> _currentRequest = new List<IRequestLoadAsset>();
		private Action<IRequestLoadAsset> _onCompleteRequest;

		private CustomLogProvider _logger;
		private Action _onChangeState;
		private StateLoadBundle _curState;
		private AssetBundleCreateRequest _reqLoadBundle = null;
		private AssetBundle lastLoadBundle = null;
		private float _prevProgress = -1f; //for detect unity bug...
		/// <summary>
		/// Number of stall checks in the current load on which progress did not increase; reset on
		/// each new load.
		/// </summary>
		private int _failCounter = 0;
		public StateLoadBundle State
		{
			get
			{
				return _curState;
			}
		}

		public string NameBundle
		{
			get
			{
				return _nameBundle;
			}
		}

		/// <summary>
		/// Called about once per second by AssetBundleLoader, and always reports healthy outside
		/// the loading state. Progress must strictly increase between calls. Example: 0.4 followed
		/// by 0.4 counts one stall, and the third stall makes the result false, which triggers a
		/// restart. A missing request object returns false at once.
		/// </summary>
		public bool CheckRequestState()
		{
			if (_curState != StateLoadBundle.loading)
			{
				return true;
			}
			if (_reqLoadBundle == null)
			{
				_logger.LogErrorFormat(this, "{0} _reqLoadBundle is null!", name);
				return false;
			}
			// _prevProgress starts at -1, so the first check after a load starts counts as
			// progress even at 0.
			bool isProgressChanged = _prevProgress < _reqLoadBundle.progress;
			_prevProgress = _reqLoadBundle.progress;
			if (!isProgressChanged)
			{
				_logger.LogErrorFormat(this, "{0} isProgressChanged isn`t changed! Val:{1}", name, _prevProgress);
				// At 0.9 or more, allowSceneActivation is set before the stall is counted.
				if (_reqLoadBundle.progress >= 0.9f)
				{
					_reqLoadBundle.allowSceneActivation = true; //this is unity bug!!!
				}
				_failCounter++;
			}

			return _failCounter < 3;
		}

		/// <summary>
		/// Must run before StartLoadBundle, since it sets the logger used throughout and the
		/// callbacks that report back to AssetBundleLoader.
		/// </summary>
		public void Init(string nameBundle, Action onChangeState, Action<IRequestLoadAsset> onCompleteRequest = null)
		{
			_nameBundle = nameBundle;
			_onChangeState = onChangeState;
			_onCompleteRequest = onCompleteRequest;
			_logger = BubbleBirds5.Logger.LoggerController.Instance.Logger;
			if (string.IsNullOrEmpty(nameBundle))
			{
				_logger.LogFormat(this, "Empty name asset bundle");
			}
		}

		/// <summary>
		/// Runs when AssetBundleLoader destroys this object after the state reaches fail or
		/// complete.
		/// </summary>
		void OnDestroy()
		{
			_logger.LogFormat(this, "OnDestroy download bundle {0}", NameBundle);
			if (lastLoadBundle != null)
			{
				lastLoadBundle.Unload(false);
			}
		}

		public void AddRequest(IRequestLoadAsset addRLA)
		{
			_currentRequest.Add(addRLA);
		}

		public void RestartLoadBundle()
		{
			_logger.LogFormat(this, "{0} RestartLoadBundle <<<", name);
			// Unloads only this loader's bundle, if its request has finished, so other loaders keep theirs.
			if (_reqLoadBundle != null && _reqLoadBundle.isDone && _reqLoadBundle.assetBundle != null)
			{
				_reqLoadBundle.assetBundle.Unload(false);
			}
			// StopAllCoroutines ends any running Download or LoadAssetForRequest. The queued
			// requests are kept, so the new load serves them.
			StopAllCoroutines();
			_prevProgress = -1f;
			_failCounter = 0;
			lastLoadBundle = null;
			_reqLoadBundle = null;
			// Download refuses to run unless the state is none.
			_curState = StateLoadBundle.none;
			StartLoadBundle();
		}

		public void StartLoadBundle()
		{
			StartCoroutine(Download());
		}

		private void OnFailLoadBundle(FailRequestLoad err)
		{
			Debug.LogException(new System.Exception(err.msgError));
			// Each queued request gets LoadFail and is then reported complete, so packs waiting on
			// it can still finish; the queue is emptied before the state becomes fail.
			for (int i = 0; i < _currentRequest.Count; i++)
			{
				_currentRequest[i].LoadFail(err);
				OnCompoleteRequest(_currentRequest[i]);
			}
			_currentRequest.Clear();

			if (lastLoadBundle != null)
			{
				lastLoadBundle.Unload(false);
			}
			lastLoadBundle = null;

			_curState = StateLoadBundle.fail;
			ChangeState();
		}

		private void OnCompoleteRequest(IRequestLoadAsset rla)
		{
			if (_onCompleteRequest != null)
			{
				_onCompleteRequest(rla);
			}
		}

		private void ChangeState()
		{
			if (_onChangeState != null)
			{
				_onChangeState();
			}
		}

		private void OnSuccessLoadBundle(AssetBundle loadedBundle)
		{
			_logger.LogFormat(this, "OnSuccessLoadBundle {0}", loadedBundle.name);

			// Only a load still in the loading state proceeds. The state moves to sendAsset before
			// the asset coroutine starts, so a second success report is ignored.
			if (_curState == StateLoadBundle.loading)
			{
				_curState = StateLoadBundle.sendAsset;
				StartCoroutine(LoadAssetForRequest(loadedBundle));
			}
		}

		private IEnumerator LoadAssetForRequest(AssetBundle loadedBundle)
		{
			while (_currentRequest.Count > 0)
			{
				// The loop re-reads the queue count, so requests added while it runs are also
				// served. Each request is removed after its callback and reported complete
				// afterwards.
				IRequestLoadAsset requestData = _currentRequest[0];
				AssetBundleRequest request = loadedBundle.LoadAssetAsync(requestData.AssetName, requestData.TypeData);
				yield return request;
				UnityEngine.Object needAsset = request.asset;
				if (needAsset != null)
				{
					requestData.LoadComplete(needAsset);
				}
				else
				{
					// A missing asset, or one not of the requested type, gives a null asset and is
					// reported as errorAsset; the loop continues with the next request.
					var err = new FailRequestLoad { code = LoadAssetErrorCode.errorAsset, msgError = string.Format("Bundle {0} don`t contain asset {1}: {2}", requestData.BundleName, requestData.AssetName, loadedBundle) };
					requestData.LoadFail(err);
				}
				_currentRequest.RemoveAt(0);
				OnCompoleteRequest(requestData);
			}
			// Unload(false) releases the bundle but keeps the assets already handed to requests.
			loadedBundle.Unload(false);
			lastLoadBundle = null;
			_curState = StateLoadBundle.complete;
			ChangeState();
		}

		private IEnumerator Download()
		{

			// Guards against a second Download on the same loader; RestartLoadBundle sets the
			// state back to none.
			if (_curState != StateLoadBundle.none)
			{
				_logger.LogError(this, "BundleLoadData: Double load asset bundle " + NameBundle);
				yield break;
			}

			// An empty name ends the coroutine without changing state, so AssetBundleLoader's
			// sweep, which looks for fail or complete, does not remove this loader.
			if (string.IsNullOrEmpty(NameBundle))
			{
				_logger.LogError(this, "BundleLoadData: Error!!! Empty name load bundle <<<<");
				yield break;
			}

			var pathBundle = AssetBundleLoader.GetBundlePath(NameBundle);
			_logger.LogFormat(this, "Start download bundle {0} path: {1}", NameBundle, pathBundle);
			_reqLoadBundle = null;

			if (File.Exists(pathBundle))
			{
				_curState = StateLoadBundle.loading;
				_reqLoadBundle = AssetBundle.LoadFromFileAsync(pathBundle);
				// Stall tracking restarts with each new file request.
				_prevProgress = -1f;
				_failCounter = 0;
				yield return _reqLoadBundle;
				_logger.LogFormat(this, "End download bundle {0}", NameBundle);

				// Exceptions from the success or failure handlers are only logged, and the state
				// stays wherever the handler left it.
				try
				{
					if (_reqLoadBundle != null && _reqLoadBundle.assetBundle != null)
					{
						OnSuccessLoadBundle(_reqLoadBundle.assetBundle);
					}
					else
					{
						var err = new FailRequestLoad { code = LoadAssetErrorCode.errorBundle, msgError = string.Format("AssetBundle ({0}) download error: {1}", pathBundle, "Error Load asset from bundle!!") };
						OnFailLoadBundle(err);
					}
					_reqLoadBundle = null;
				}

				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			}
			else
			{
				_logger.LogFormat(this, "Unable to load bundle {0} from: {1}, get it from XSF", NameBundle, pathBundle);
				// The format keeps a literal "{0}" at the front, giving "{0}(xhd) " followed by
				// the bundle name. The same string is passed as the request object so a retry can
				// reuse it.
				var bundleName = string.Format("{0}(xhd) {1}", "{0}", NameBundle);
				ContentController.Instance.ForseReGetContent(bundleName, PackLoadedCallback, bundleName);
			}
		}

		private void PackLoadedCallback(IContentProcessResult loadContentResult, object requestObject)
		{
			// Ok means the content was obtained; RestartLoadBundle resets the state to none so
			// Download runs again and checks the file once more.
			if (loadContentResult.State == Assets.Scripts.CalveVel.Download.ProcessResultState.Ok)
			{
				RestartLoadBundle();
			}
			else if (loadContentResult.State == Assets.Scripts.CalveVel.Download.ProcessResultState.NoSpace)
			{
				// NoSpace and SaveError show specific messages with the result description, and
				// any other state shows a generic localized message. Every dialog sends its answer
				// to MsgDialogComplete with the same request object.
				var customMessage = String.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableUnpackContent,
					loadContentResult.Description);
				MessageBox.Show(String.Format(customMessage, loadContentResult.Description), MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.OkCancel, MsgDialogComplete, requestObject, MessageBox.ErrorPopupType.UnpackError);
			}
			else if (loadContentResult.State == Assets.Scripts.CalveVel.Download.ProcessResultState.SaveError)
			{
				MessageBox.Show(string.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableSaveFile,
					loadContentResult.Description),
					MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.OkCancel,
					MsgDialogComplete, requestObject, MessageBox.ErrorPopupType.FileSaveError);
			}
			else
			{
				MessageBox.Show(ScriptLocalization.Get(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableDownloadContent),
					MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.OkCancel, MsgDialogComplete, requestObject,
					MessageBox.ErrorPopupType.ContentDownloadError);
			}
		}

		private void MsgDialogComplete(MessageBox.DialogResult dialogResult, object requestObject)
		{
			// Ok retries the fetch with the stored request object, which leads back to
			// PackLoadedCallback. Any other answer fails the whole bundle and every request queued
			// on it.
			if (dialogResult == MessageBox.DialogResult.Ok)
			{
				ContentController.Instance.ForseReGetContent(requestObject.ToString(), PackLoadedCallback, requestObject);
			}
			else
			{
				var err = new FailRequestLoad { code = LoadAssetErrorCode.errorBundle, msgError = string.Format("AssetBundle ({0}) download error: {1}", NameBundle, "Content download cancelled") };
				OnFailLoadBundle(err);
			}
		}

	}
}
