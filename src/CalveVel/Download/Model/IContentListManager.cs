/*
 * Declares the pipeline around change lists. A list manager turns a version string into
 * IContentChangeList arrays, or a single list, through callbacks. A merger combines a JSON change
 * list with existing updateable lists. A process manager runs lists and reports each finished pack
 * through its Init callback. All three take an IFileVersionManager in Init.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Download.Model.Components;
using CalveVel.Helpers.FileSystem.Model;

namespace CalveVel.Download.Model
{
    public interface IContentListManager 
    {
        void Init(IFileVersionManager versionManager, MonoBehaviour parentReference);
        void GetFileLists(string fromVersion, Action<IContentChangeList[]> listsCreatedCallback); 
        void GetListByItem(string fromVersion, Action<IContentChangeList> getListCallback);
    }

    public interface IContentListMerger
    {
        void Init(string platformPrefix, IFileVersionManager versionManager);
        List<IContentChangeList> MergeFileLists(JSONObject changeList, List<IContentChangeList> updateableLists);
    }

    public interface IContentProcessManager
    {
        void Init(Action<IContentChangeList> packProcessedCallback, MonoBehaviour parentReference, IFileVersionManager versionManager);
        void ProcessChangeLists(IContentChangeList[] changeLists);
        void ForseProcessList(IContentChangeList changeList);
        void RemoveHandlers();

    }

    /// <summary>
    /// State is named in full from Assets.Scripts.CalveVel.Download because no using imports that
    /// namespace.
    /// </summary>
    public interface IContentProcessResult
    {
        Assets.Scripts.CalveVel.Download.ProcessResultState State { get; }
        string Description { get; }
        JSONObject ToJson();
    }
}
