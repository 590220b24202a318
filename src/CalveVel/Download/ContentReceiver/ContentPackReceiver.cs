/*
 * Drives the loading of one content change list at a time and reports the outcome to a caller.
 * Init must run first. It builds the version manager over a JSON file in the documents folder, an
 * initial-content loader, and a process manager that reports back through OnPackLoadComplete.
 * GetContentByPackageId stores the list and callback, shows the loading overlay and starts
 * loading. On success the callback runs and the overlay hides. On failure an error popup appears,
 * and closing it with Ok retries the same list; any other button passes the failed result to the
 * callback.
 */
using System;
using Assets.Scripts.CalveVel.Download;
using BubbleBirds5.Controller;
using BubbleBirds5.Logger;
using BubbleBirds5.View.Helpers;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Download.ContentReceiver
{
    public sealed class ContentPackReceiver : IContentPackReceiver
    {
        // Fields
        private const string CONTENT_VERSION_FILE = "ContentVersionBase.json";
        /// <summary>
        /// The list with this id goes through InitialContentLoader, and every other list goes
        /// through the process manager.
        /// </summary>
        private const int INITIAL_CONTENT_LIST_ID = 0;

        /// <summary>
        /// These fields hold state for the request in progress. A new GetContentByPackageId call
        /// replaces them.
        /// </summary>
        private IContentChangeList _currentChangeList;
        private Action<IContentProcessResult, int> _currentListProcessedCallback;
        private InitialContentLoader _initialContentLoader;
        private IContentProcessManager _contentProcessManager;

        // Constructors
        public ContentPackReceiver()
        {
        }

        // Properties
        public bool IsBusy { get; private set; }

        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger
        {
            // When the logger controller has no logger yet, a new provider built with false is
            // created on every access. Nothing is cached.
            get
            {
                return PermanentSingleton<LoggerController>.Instance.Logger == null
                    ? new Melteria.Logger.Logic.LogProvider.CustomLogProvider(false)
                    : PermanentSingleton<LoggerController>.Instance.Logger;
            }
        }
     
        // Methods
        public void Init(MonoBehaviour parentReference, Action<bool> initComplete)
        {
            var contentVersionManager = new ContentVersionManager();
            contentVersionManager.Init(string.Format("{0}{1}", CalveVel.Application.ApplicationInfo.PathForDocumentsFile(),
                CONTENT_VERSION_FILE));

            _initialContentLoader = new InitialContentLoader();
            // initComplete may be null. The loader's boolean result is passed through unchanged.
            _initialContentLoader.Init(result =>
            {
                if (initComplete != null)
                    initComplete(result);
            });

            _contentProcessManager = new ContentProcessManager();
            // OnPackLoadComplete is registered here, so lists finished by the process manager come
            // back through the same completion path as the initial loader.
            _contentProcessManager.Init(OnPackLoadComplete, parentReference, contentVersionManager, _logger);
        }

        public void GetContentByPackageId(IContentChangeList changeList, Action<IContentProcessResult, int> loadedCallback)
        {
            IsBusy = true;
            _currentChangeList = changeList;
            _currentListProcessedCallback = loadedCallback;

            PermanentSingleton<LoadingController>.Instance.Show("ContentPackReceiver", "GetContentByPackageId", true);
            StartContentLoad();
        }

        public void Reset()
        {
            // Requires Init to have run first, because _contentProcessManager is only created
            // there.
            _contentProcessManager.RemoveHandlers();
        }

        private void StartContentLoad()
        {
            if (_currentChangeList.ListId == INITIAL_CONTENT_LIST_ID)
                _initialContentLoader.LoadInitialContent(_currentChangeList, OnPackLoadComplete, null);
            else
            {
                // For non-initial lists, the Add, Unpack and Remove stages are each marked
                // NotProcessed before ForceProcessList runs. A retry therefore starts all three
                // stages over instead of keeping earlier stage results.
                var result = new ContentProcessResult(ProcessResultState.NotProcessed, "froce reset");
                _currentChangeList.ListProcessed(ListType.Add, result);
                _currentChangeList.ListProcessed(ListType.Unpack, result);
                _currentChangeList.ListProcessed(ListType.Remove, result);
                _contentProcessManager.ForceProcessList(_currentChangeList);
            }
        }

        private void OnPackLoadComplete(IContentChangeList list)
        {
            _logger.LogFormat(this, "Pack load complete({0})", list == null
                ? "null"
                : string.Format("list.ListId {0}, list.Processed = {1}", list.ListId, list.ProcessResult.State));
            IsBusy = false;
            // The outcome is read from the stored _currentChangeList, not from the list argument.
            // The argument is only used in the log line.
            if (_currentChangeList.ProcessResult.State != ProcessResultState.Success)
            {
                ShowContentLoadErrorPopup(_currentChangeList.ProcessResult);
                // Stage results are cleared after the popup is shown, so a retry from
                // OnDialogueClosed starts from a clean list.
                _currentChangeList.ClearProcessResults();
            }
            else
            {
                InvokCallback();
            }
        }

        private void ShowContentLoadErrorPopup(IContentProcessResult result)
        {
            // Only the SaveError popup offers Cancel. The NoSpace popup and the general
            // download-error popup offer only Ok, and both of those route Ok back into a retry.
            if (result.State == ProcessResultState.NoSpace)
            {
                MessageBox.Show(string.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableUnpackContent,
                                        result.Description), MessageBox.ShowType.onTop, MessageBox.MessageBoxType.Error, MessageBox.MessageBoxButtons.Ok, OnDialogueClosed,
                                    null, MessageBox.ErrorPopupType.UnpackError, string.Empty);
            }
            else if (result.State == ProcessResultState.SaveError)
            {
                MessageBox.Show(string.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableSaveFile, result.Description),
                                    MessageBox.ShowType.onTop, MessageBox.MessageBoxType.Error, MessageBox.MessageBoxButtons.OkCancel, OnDialogueClosed,
                                    null, MessageBox.ErrorPopupType.FileSaveError, string.Empty);
            }
            else            {
                MessageBox.Show(BubbleBirds5.Settings.GameplaySettings.Messages.ServerNotAvailable,
                    MessageBox.ShowType.onTop,
                    MessageBox.MessageBoxType.Error, 
                    MessageBox.MessageBoxButtons.Ok, OnDialogueClosed,
                    null, MessageBox.ErrorPopupType.ContentDownloadError, string.Empty);
            }
        }

        private void OnDialogueClosed(MessageBox.DialogResult buttonClicked, object foo)
        {
            // Ok restarts StartContentLoad with the same list and callback. IsBusy was already
            // cleared in OnPackLoadComplete and is not set again for the retry. Any other button
            // hands the failed result to the caller.
            if (buttonClicked == MessageBox.DialogResult.Ok)
                StartContentLoad();
            else
                InvokCallback();
        }

        private void InvokCallback()
        {
            if (_currentListProcessedCallback != null)
                _currentListProcessedCallback(_currentChangeList.ProcessResult, _currentChangeList.ListId);

            // The overlay is hidden on both paths that reach here: success, and a popup closed
            // without Ok.
            PermanentSingleton<LoadingController>.Instance.Hide("ContentPackReceiver", "OnPackLoadComplete");
        }
    }
}
