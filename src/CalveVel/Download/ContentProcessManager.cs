/*
 * Drives change lists through a download, unpack and remove pipeline, either as an ordered walk
 * over a whole batch or as one forced list that jumps the queue. Each component reports back
 * through a callback here, which records the step on the list and passes it to the next step. A
 * list whose download succeeds ends in the removal callback; a failed download reports the list
 * straight away. _downloadListId is the walk's cursor and _storedListId marks a forced list; while
 * that list is pending the walk pauses, and it resumes once the list is done. Init must run before
 * any list is processed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Download.Components;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem.Model;
using ProcessResultState = Assets.Scripts.CalveVel.Download.ProcessResultState;

namespace CalveVel.Download
{
    internal sealed class ContentProcessManager : IContentProcessManager
    {
        private Action<IContentChangeList> _packProcessedCallback;

        private IContentDownloadComponent _downloadComponent;
        private IContentUnpackComponent _unpackComponent;
        private IContentRemoveComponent _removeComponent;
        private List<IContentChangeList> _changeLists;
        /// <summary>
        /// Index into _changeLists of the list last given to the downloader. -1 means the walk
        /// starts from the first list, and -2 is the marker CheckLists leaves when nothing is left
        /// to download.
        /// </summary>
        private int _downloadListId;
        /// <summary>
        /// Cleared only by CheckLists before its wait and set again by any DownloadContent call, so
        /// the delayed retry can tell whether the walk was restarted meanwhile.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Id of the list forced through ForseProcessList, or -1 when none; any other value makes
        /// DownloadContent return at once.
        /// </summary>
        private int _storedListId = -1;
        private MonoBehaviour _parentReference;
        private readonly bool _enableLog;
        
        private const string LogColor = "##FF9999";

        public ContentProcessManager()
        {
        }

        public void Init(Action<IContentChangeList> packProcessedCallback, MonoBehaviour parentReference, IFileVersionManager versionManager)
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager Init;</color>", LogColor));
            // The download component is attached to the parent's GameObject, while unpack and
            // remove are plain objects; unpack also gets the parent and removal gets the version
            // manager.
            _downloadComponent = parentReference.gameObject.AddComponent<ContentDownloadComponent>();
            _downloadComponent.Init(ContentLoadedCallback);

            _unpackComponent = new ContentUnpackComponent();
            _unpackComponent.Init(ContentUnpackedCallback);
            _unpackComponent.SetParentReference(parentReference);

            _removeComponent = new ContentRemoveComponent();
            _removeComponent.Init(ContentRemovedCallback);
            _removeComponent.SetVersionManager(versionManager);

            _packProcessedCallback = packProcessedCallback;

            _downloadListId = -1;
            _parentReference = parentReference;
        }

        public void ProcessChangeLists(IContentChangeList[] changeLists)
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager ProcessChangeLists({1} lists);</color>", LogColor, changeLists.Length));

            // The array is copied, so later changes to it do not reach the walk; resetting the
            // cursor means each new batch starts from its first list.
            _changeLists = new List<IContentChangeList>(changeLists);
            _downloadListId = -1;

            DownloadContent();
        }

        public void ForseProcessList(IContentChangeList changeList)
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager ForseProcessList(list {1});</color>", LogColor, changeList.ListId));

            // Set before dispatching, which pauses the ordered walk until a callback for this list
            // clears it.
            _storedListId = changeList.ListId;
            try
            {
                if (changeList.IsProcessingRequired(ListType.Add))
                {
                    if (_enableLog)
                        Debug.Log(string.Format("<color={0}>changeList.CheckListNotEmpty(ListType.Add);</color>", LogColor));
                    // If the downloader is already working on this list, nothing is restarted, so
                    // forcing the same list twice has no further effect.
                    if (_downloadComponent.GetCurrentListId() != changeList.ListId)
                    {
                        if (_enableLog)
                            Debug.Log(string.Format("<color={0}>_downloadComponent.GetCurrentListId = {1} != {2};</color>", LogColor, _downloadComponent.GetCurrentListId(), changeList.ListId));
                        // When another list is mid-download, the cursor steps back one so the next
                        // increment in DownloadContent returns to that list. Example: with the
                        // cursor at 3, a forced list moves it to 2, and the walk later advances to
                        // index 3 again.
                        if (_downloadComponent.GetCurrentListId() != -1)
                            _downloadListId--;
                        _downloadComponent.ForseProcessList(changeList);
                    }
                    else if (_enableLog)
                        Debug.Log(string.Format("<color={0}>requested list {1} is downloading already - nothing to do;</color>", LogColor, changeList.ListId));
                }
                else
                    if (changeList.IsProcessingRequired(ListType.Unpack))
                    {
                        if (_enableLog)
                            Debug.Log(string.Format("<color={0}>_unpackComponent changeList {1};</color>", LogColor, changeList.ListId));
                        _unpackComponent.ProcessList(changeList);
                    }
                    else
                        if (changeList.IsProcessingRequired(ListType.Remove))
                        {
                            if (_enableLog)
                                Debug.Log(string.Format("<color={0}>_removeComponent changeList {1};</color>", LogColor, changeList.ListId));
                            _removeComponent.ProcessList(changeList);
                        }
                        else
                        {
                            // Nothing is left to do, so the list goes straight to the end of the
                            // pipeline with an Ok result; that callback notifies the pack callback
                            // and resumes the walk.
                            if (_enableLog)
                                Debug.Log(string.Format("<color={0}>ContentRemovedCallback changeList {1};</color>", LogColor, changeList.ListId));
                            ContentRemovedCallback(changeList, new ContentProcessResult(ProcessResultState.Ok, string.Empty));
                            _storedListId = -1;
                        }
            }
            catch (Exception ex)
            {
                // Exceptions from the components are logged and swallowed here, so they never
                // reach the caller.
                Debug.LogException(ex);
            }
        }

        private void DownloadContent()
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager DownloadContent({1});</color>", LogColor, _downloadListId));
            
            // Marks the walk as active even when it returns early below, so a pending CheckLists
            // retry stands down.
            _isRunning = true;

            if (_storedListId != -1)
                return;

            if (_downloadListId + 1 < _changeLists.Count)
            {
                // A cursor of -2 or lower restarts at 0; otherwise it advances by one, so -1
                // becomes 0 on a new batch.
                if (_downloadListId > -2)
                    _downloadListId += 1;
                else
                    _downloadListId = 0;

                // Null lists and lists already finished with Ok are skipped by recursing to the
                // next index, one recursion level per skipped list.
                if (_changeLists[_downloadListId] != null && (_changeLists[_downloadListId].ProcessResult.State != ProcessResultState.Ok))
                {
                    if (_enableLog)
                        Debug.Log(string.Format("<color={0}>ContentProcessManager DownloadContent({1});</color>", LogColor, _changeLists[_downloadListId].ListId));
                    _downloadComponent.ProcessList(_changeLists[_downloadListId]);
                }
                else
                {
                    if (_enableLog)
                        Debug.Log(string.Format("<color={0}>ContentProcessManager DownloadContent recall - {1} && {2}</color>", LogColor, (_changeLists[_downloadListId] != null), (_changeLists[_downloadListId] != null && !(_changeLists[_downloadListId].ProcessResult.State == ProcessResultState.Ok))));
                    DownloadContent();
                }
            }
            else
            {
                // Past the end of the batch, CheckLists decides whether another round is needed.
                _parentReference.StartCoroutine(CheckLists());
            }            
        }

        /// <summary>
        /// Finds the first unfinished list that still needs downloading, waits five seconds and
        /// reruns the walk from it. Example: with lists 0 to 3 and only list 2 failed, the cursor
        /// is left at 1 and DownloadContent advances it to 2.
        /// </summary>
        private IEnumerator CheckLists()
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager CheckLists();</color>", LogColor));
            _downloadListId = -2;
            for (int i = 0; i < _changeLists.Count; i++)
            {
                if (_changeLists[i] != null && _changeLists[i].ProcessResult.State != ProcessResultState.Ok && _changeLists[i].IsProcessingRequired(ListType.Add))
                {
                    // One before the found index, because DownloadContent increments first; with
                    // several matches the first one wins, so the retry starts from the first
                    // unfinished list.
                    _downloadListId = i - 1;
                    break;
                }
            }

            if (_downloadListId != -2)
            {
                if (_enableLog)
                    Debug.Log(string.Format("<color={0}>ContentProcessManager CheckLists() - not all content is downloaded; wait 5 sec and try again</color>", LogColor));
                _isRunning = false;
                yield return new WaitForSeconds(5);
                // The retry runs only if no DownloadContent call happened during the wait, since
                // such a call would already have restarted the walk.
                if (!_isRunning)
                    DownloadContent();
            }
            else
            {
                if (_enableLog)
                    Debug.Log(string.Format("<color={0}>ContentProcessManager CheckLists() - all content downloaded</color>", LogColor));
                yield return null;
            }
        }

        private void ContentLoadedCallback(IContentChangeList list, IContentProcessResult result)
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager ContentLoadedCallback(list {1}, {2});</color>", LogColor, list.ListId, result.State));

            // The Add result is recorded first. On success the list goes to unpacking, or straight
            // to removal when no unpack is needed.
            list.ListProcessed(ListType.Add, result);
            if (result.State == ProcessResultState.Ok)
            {
                if (list.IsProcessingRequired(ListType.Unpack))
                {
                    _unpackComponent.ProcessList(list);
                }
                else
                {
                    _removeComponent.ProcessList(list);
                }
            }
            else
            {
                // On failure the list skips unpack and removal: a forced list is released and the
                // pack callback is told directly.
                if (_storedListId == list.ListId)
                    _storedListId = -1;
                if (_packProcessedCallback != null)
                    _packProcessedCallback(list);
            }

            // A failed mandatory list halts the walk here; optional lists and successful downloads
            // move on to the next list.
            if (!list.IsMandatory || result.State == ProcessResultState.Ok)
                DownloadContent();
        }

        private void ContentUnpackedCallback(IContentChangeList list, IContentProcessResult result)
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager UnpackCallback(list {1}, {2})</color>", LogColor, list.ListId, result.State));

            list.ListProcessed(ListType.Unpack, result);
            // The forced marker is cleared only when that list unpacks successfully, but the list
            // goes on to removal whatever the unpack result.
            var forcedListUnpacked = result.State == ProcessResultState.Ok && _storedListId == list.ListId;
            if (forcedListUnpacked)
            {
                if (_enableLog)
                    Debug.Log(string.Format("<color={0}>ContentProcessManager ContentUnpackedCallback(listId == _storedListId);</color>", LogColor));
                _storedListId = -1;
            }

            _removeComponent.ProcessList(list);            

            // The ordered walk, held back while the list was forced, goes on once its removal is
            // done.
            if (forcedListUnpacked && _changeLists != null && _downloadComponent.GetCurrentListId() == -1)
                DownloadContent();
        }

        /// <summary>
        /// End of the pipeline for every list that reaches removal, and the place where a forced
        /// list releases the paused walk.
        /// </summary>
        private void ContentRemovedCallback(IContentChangeList list, IContentProcessResult result)
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager RemoveCallback(list {1}, {2})</color>", LogColor, list.ListId, result.State));
            list.ListProcessed(ListType.Remove, result);

            if (_packProcessedCallback != null)
                _packProcessedCallback(list);

            if (_storedListId == list.ListId)
            {
                if (_enableLog)
                    Debug.Log(string.Format("<color={0}>ContentProcessManager ContentRemovedCallback(listId == _storedListId);</color>", LogColor));
                _storedListId = -1;
                // The walk resumes only if a batch exists and the downloader is idle, so a
                // download already in progress is not started a second time.
                if (_changeLists != null && _downloadComponent.GetCurrentListId() == -1)
                    DownloadContent();
            }
        }

        /// <summary>
        /// Only the pack callback is dropped; the components keep running, and the callbacks here
        /// still update the lists and the walk.
        /// </summary>
        public void RemoveHandlers()
        {
            if (_enableLog)
                Debug.Log(string.Format("<color={0}>ContentProcessManager RemoveHandlers()</color>", LogColor));
            _packProcessedCallback = null;
        }
    }
}
