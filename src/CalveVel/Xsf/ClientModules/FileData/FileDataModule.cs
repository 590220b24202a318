/*
 * Downloads a remote file to a local path through the XSF request queue, without any protocol
 * module. FileDataModule builds a "download_file" request from the model's post parameters,
 * subscribes to its outcome, keeps the caller's callbacks keyed by the request object and enqueues
 * the request. When the request finishes, the matching entry is found, its callback runs and the
 * entry is removed. FileDataRequestModel supplies the remote URL and the local path;
 * FileDataResponseModel turns that path into Path and Result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Engine.RequestsStorage;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Infrastructure.Logging;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Models.Response.Error;
using Melteria.XsfClient.Modules;
using Calvevel.Xsf.ClientModules.FileData;

namespace Calvevel.Xsf.ClientModules.FileData
{
	public sealed class FileDataModule<TRequestModel, TResponseModel> : IXsfModule<TRequestModel, TResponseModel>
		where TRequestModel : RequestModel
		where TResponseModel : ResponseModel, new()
	{
		private readonly IRequestFactory _requestFactory;
		private readonly IRequestStorage _requestStorage;
		private readonly IDictionary<IRequest, RequestInfo<TResponseModel, ResponseErrorEventArgs>> _activeRequests;
		private readonly ILogger _logger;

		public FileDataModule(IModuleDependencies dependencies)
		{
			_requestFactory = dependencies.RequestFactory;
			_requestStorage = dependencies.RequestStorage;
			_logger = dependencies.Logger;
			_activeRequests = new Dictionary<IRequest, RequestInfo<TResponseModel, ResponseErrorEventArgs>>();
		}

		public void SendRequest(TRequestModel model, Action<TResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError = null)
		{
			// A null model is refused before any request exists, and code -1 is reported to
			// onError when one is given.
			if (model == null)
			{
				if (onError != null)
				{
					onError(new ResponseErrorEventArgs(-1, "Passed model is null"));
				}

				return;
			}

			var request = _requestFactory.BuildRequest("download_file", model.GetPostParameters(), new Dictionary<string, string>(), false);
			request.Success += HandleSuccess;
			request.Error += HandleError;
			// Each request object serves as its own key, and its entry lives until the first
			// success or error for that request.
			_activeRequests.Add(request, new RequestInfo<TResponseModel, ResponseErrorEventArgs>(onSuccess, onError));
			_requestStorage.EnqueueRequest(request);
		}

		private void HandleSuccess(object sender, ResponseSuccessEventArgs e)
		{
			var request = (IRequest)sender;
			request.Success -= HandleSuccess;
			OnSuccess(request);
		}

		private void HandleError(object sender, ResponseErrorEventArgs e)
		{
			var request = (IRequest)sender;
			request.Error -= HandleError;
			OnError(request, e);
		}

		private void OnSuccess(IRequest request)
		{
			// A request with no entry, such as one already answered, is ignored.
			if (!_activeRequests.ContainsKey(request))
			{
				return;
			}
			var callback = _activeRequests[request].OnSuccess;
			if (callback != null)
			{
				var response = new TResponseModel();
				// The response is built from the local_file_path the request was sent with, not
				// from the reply body, so the file on disk decides the result.
				var json = new JSONObject();
				json.AddField("local_file_path", request.PostParams["local_file_path"]);
				response.FromJson(json);
				callback(response);
			}

			_activeRequests.Remove(request);
		}

		private void OnError(IRequest request, ResponseErrorEventArgs args)
		{
			if (!_activeRequests.ContainsKey(request))
			{
				return;
			}

			var callback = _activeRequests[request].OnError;
			if (callback != null)
			{
				callback(args);
			}

			_activeRequests.Remove(request);
		}

		private void Log(string message)
		{
			_logger.Log(message);
		}
	}




	public class FileDataRequestModel : RequestModel
	{
		private readonly string _fileUrl;
		private readonly string _filePath;

		public FileDataRequestModel(string fileUrl, string filePath)
		{
			_fileUrl = fileUrl;
			_filePath = filePath;
		}

		public override IDictionary<string, string> GetPostParameters()
		{
			var postDictionary = new Dictionary<string, string>();
			postDictionary.Add("remote_file_url", _fileUrl);
			postDictionary.Add("local_file_path", _filePath);
			return postDictionary;
		}
	}

	public class FileDataResponseModel : ResponseModel
	{
		public FileDataResponseModel()
		{
		}

		public bool Result { get; private set; }
		public string Path { get; private set; }

		protected override void InitFromJson(JSONObject json)
		{
			Path = json.GetField("local_file_path").str;
			// Result is true only if a file exists at Path when the reply is parsed.
			Result = File.Exists(Path);
		}
	}
}
