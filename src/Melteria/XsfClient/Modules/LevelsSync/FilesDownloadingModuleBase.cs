/*
 * Runs requests one at a time in two stages. An inner module first reports which files need
 * updating, then the content downloader fetches each listed link, and the caller gets the text of
 * every file that loaded, keyed by identifier. Requests wait in a queue, and _activeRequest marks
 * the one in flight; CheckQueue starts the next one only after it is cleared. A failed file
 * download does not fail the request, and the file is simply left out of the result. An error from
 * the inner module goes to the caller's error callback.
 */
using System.Collections.Generic;
using System.Linq;
using Melteria.XsfClient.Infrastructure.Loaders;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response.Error;
using Melteria.XsfClient.Modules.DataLoading;

namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class FilesDownloadingModuleBase<TRequestModel, TResponseModel>
        : IXsfModule<TRequestModel, DataDownloadedResponseModel>
        where TRequestModel : RequestModel
        where TResponseModel : FilesSyncResponseModelBase 
    {
        private readonly IContentDownloader _downloader;
        private readonly IXsfModule<TRequestModel, TResponseModel> _linkDownloadingModule;
        /// <summary>
        /// Requests waiting to start, in arrival order.
        /// </summary>
        private readonly Queue<Request> _queue = new Queue<Request>();
        /// <summary>
        /// Files of the active request whose download has not finished yet, whether it succeeds or
        /// fails.
        /// </summary>
        private readonly List<ActualFileInfo> _pendingLevels = new List<ActualFileInfo>();
        /// <summary>
        /// Maps identifier to downloaded text for the active request; it is handed to the response
        /// model on completion.
        /// </summary>
        private readonly IDictionary<string, string> _levels = new Dictionary<string, string>();

        /// <summary>
        /// Null when idle; while it is set, CheckQueue starts nothing.
        /// </summary>
        private Request _activeRequest;

        protected FilesDownloadingModuleBase(IContentDownloader downloader,
            IXsfModule<TRequestModel, TResponseModel> linkDownloadingModule)
        {
            _downloader = downloader;
            _linkDownloadingModule = linkDownloadingModule;
        }

        private void CheckQueue()
        {
            // Only one request runs at a time; a request sent while another is busy stays queued
            // until that one finishes.
            if (_activeRequest != null || _queue.Count == 0)
                return;

            // Both collections are reset only when a new request starts, which drops the previous
            // request's data.
            _levels.Clear();
            _pendingLevels.Clear();

            _activeRequest = _queue.Dequeue();
            // HandleSuccess or HandleError continues the pipeline when the inner module answers.
            _linkDownloadingModule.SendRequest(_activeRequest.Model, HandleSuccess, HandleError);
        }

        private void HandleSuccess(TResponseModel response)
        {
            // Copied to a list so the sequence is enumerated once. An empty list means there is
            // nothing to download, and the request completes at once with an empty result.
            var levelsToDownload = response.FilesToUpdate.ToList();

            if (levelsToDownload.Count == 0)
            {
                CheckPendingLevels();
                return;
            }

            // Every file is marked pending before any download starts. If the downloader called
            // back synchronously, the pending count could otherwise reach zero after the first
            // file and finish the request early.
            foreach (var level in levelsToDownload)
                _pendingLevels.Add(level);

            // A download's success and its failure both remove the file from the pending list; a
            // failure only leaves it out of the result.
            foreach (var level in levelsToDownload)
                _downloader.Load(ProcessUrl(level.Link),
                    data => OnLevelDownloadSuccess(data, level),
                    error => OnLevelDownloadingFinished(level));
        }

        /// <summary>
        /// Hook for subclasses to rewrite each link before download; by default the link is used
        /// unchanged.
        /// </summary>
        protected virtual string ProcessUrl(string url)
        {
            return url;
        }

        private void OnLevelDownloadSuccess(string levelData, ActualFileInfo level)
        {
            // Dictionary.Add throws if two listed files share an identifier.
            _levels.Add(level.Identifier, levelData);
            OnLevelDownloadingFinished(level);
        }

        private void OnLevelDownloadingFinished(ActualFileInfo level)
        {
            _pendingLevels.Remove(level);
            CheckPendingLevels();
        }

        private void CheckPendingLevels()
        {
            // Completes the request once every download has reported back.
            if (_pendingLevels.Count <= 0)
            {
                // After success the queue moves on to the next waiting request.
                _activeRequest.OnSuccess(new DataDownloadedResponseModel(_levels));
                // The request is cleared only after its callback returns, so a SendRequest made
                // inside that callback is queued and started by the CheckQueue below.
                ClearCurrentRequest();
                CheckQueue();
            }
        }

        private void HandleError(ResponseErrorEventArgs e)
        {
            // The error callback is optional. A failed link request still frees the module for the
            // next queued request.
            if (_activeRequest.OnError != null)
                _activeRequest.OnError(e);
            ClearCurrentRequest();
            CheckQueue();
        }

        private void ClearCurrentRequest()
        {
            _activeRequest = null;
        }

        public void SendRequest(TRequestModel model, System.Action<DataDownloadedResponseModel> onSuccess, System.Action<ResponseErrorEventArgs> onError = null)
        {
            // Every request goes through the queue, even when the module is idle; CheckQueue then
            // starts it at once if nothing is active.
            _queue.Enqueue(new Request(model, onSuccess, onError));
            CheckQueue();
        }

        /// <summary>
        /// Holds one caller's model and callbacks until its turn.
        /// </summary>
        private class Request
        {
            public readonly TRequestModel Model;
            public readonly System.Action<DataDownloadedResponseModel> OnSuccess;
            public readonly System.Action<ResponseErrorEventArgs> OnError;

            public Request(TRequestModel model, System.Action<DataDownloadedResponseModel> onSuccess, System.Action<ResponseErrorEventArgs> onError)
            {
                Model = model;
                OnSuccess = onSuccess;
                OnError = onError;
            }
        }
    }
}
