/*
 * A file download request. Send creates the target's directory and starts a GET, then a coroutine
 * polls until the transfer ends. It moves the finished file into place, raises Success or Error,
 * and marks Status Finished. Status goes from None to Uploading to Finished. PostParams must hold
 * local_file_path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Infrastructure.Async;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Models.Response.Error;

namespace CalveVel.Helpers.XSF.Engine.Requests
{
	/// <summary>
	/// Downloads Url with GET to a ".download" file beside the path in "local_file_path", writing
	/// to disk as data arrives rather than posting parameters; only a complete 200 response is
	/// copied over that path, so a failed download leaves the existing file as it was.
	/// </summary>
	public class CustomDataRequest : IRequest
	{
		public event EventHandler<ResponseSuccessEventArgs> Success;
		public event EventHandler<ResponseErrorEventArgs> Error;
		public RequestStatus Status { get; private set; }
		public IDictionary<string, string> PostParams { get; private set; }
		public string Url { get; private set; }

		private readonly ICoroutineHandler _coroutineManager;
		private bool _enableLog;

		public CustomDataRequest(string url, IDictionary<string, string> postParams,
		                         ICoroutineHandler coroutineManager)
		{
			_coroutineManager = coroutineManager;
			Url = url;
			PostParams = postParams;
			Status = RequestStatus.None;
		}

		public void Send()
		{
			Status = RequestStatus.Uploading;
			// A missing local_file_path key throws here, before any network activity.
			var fileInfo = new FileInfo(PostParams["local_file_path"]);
			if (fileInfo.Directory != null && !fileInfo.Directory.Exists)
				Directory.CreateDirectory(fileInfo.Directory.FullName);
			var webRequest = new UnityWebRequest(Url);
			webRequest.method = UnityWebRequest.kHttpVerbGET;
			// removeFileOnAbort deletes the partial temporary file if the transfer is aborted.
			webRequest.downloadHandler = new DownloadHandlerFile(PostParams["local_file_path"] + ".download")
										 {
											 removeFileOnAbort = true
										 };
			// The returned operation is not kept; the coroutine below polls isDone instead.
			webRequest.SendWebRequest();

			var coroutineDelegate = _coroutineManager.GetCoroutineStarter();
			coroutineDelegate(ProcessRequest(webRequest));
		}

		private IEnumerator ProcessRequest(UnityWebRequest webRequest)
		{
			// Checks once per frame until the transfer ends.
			while (!webRequest.isDone)
			{
				yield return null;
			}
			
			if (_enableLog)
				Debug.LogFormat("<color=white>www request complete: {0}</color>", webRequest.responseCode);

			string filePath = PostParams["local_file_path"];
			try
			{
				// Needs both code 200 and an empty error before copying, and overwrites any
				// existing file at the target path.
				if (webRequest.responseCode == 200 && string.IsNullOrEmpty(webRequest.error))
					File.Copy(filePath + ".download", filePath, true);
				// The temporary file is removed whether or not it was copied, so nothing is left
				// beside the target.
				if (File.Exists(filePath + ".download"))
					File.Delete(filePath + ".download");
				// A null error becomes an empty string, which on success is the text passed as the
				// response.
				Process(webRequest.responseCode, webRequest.error ?? string.Empty);
			}
			finally
			{
				Status = RequestStatus.Finished;
				webRequest.Dispose();
			}
		}

		private void Process(long webRequestResponseCode, string responseText)
		{
			// Only the response code decides the outcome. Any code other than 200, for example
			// 404, raises Error with code -1 and the error text, so the HTTP code is not passed
			// on.
			if (webRequestResponseCode == 200)
			{
				// Copying the delegate to a local first means a handler removed between the null
				// check and the call cannot cause a null invoke.
				var successHandler = Success;
				if (successHandler != null)
				{
					var headers = new Dictionary<string, string>();
					successHandler(this, new ResponseSuccessEventArgs(responseText, headers));
				}
			}
			else
			{
				var errorHandler = Error;
				if (errorHandler != null)
				{
					errorHandler(this, new ResponseErrorEventArgs(-1, responseText));
				}
			}
		}
	}
}
