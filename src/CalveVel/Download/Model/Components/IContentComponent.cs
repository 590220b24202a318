/*
 * Contracts for content-processing components. Each is initialised with a callback that takes a
 * change list and its process result, and is then given lists through ProcessList. The download,
 * remove and unpack variants add, in that order, a force call with a current list id, a version
 * manager, and a MonoBehaviour reference. ListType names the three list kinds.
 */
using System;

namespace CalveVel.Download.Model.Components
{
    public interface IContentComponent
    {
        void Init(Action<IContentChangeList, IContentProcessResult> processListCallback);
        void ProcessList(IContentChangeList changeList);
    }

    public interface IContentDownloadComponent : IContentComponent
    {
        void ForseProcessList(IContentChangeList changeList);
        int GetCurrentListId();
    }

    public interface IContentRemoveComponent : IContentComponent
    {
        void SetVersionManager(Helpers.FileSystem.Model.IFileVersionManager versionManager);
    }   

    public interface IContentUnpackComponent : IContentComponent
    {
        void SetParentReference(UnityEngine.MonoBehaviour versionManager);
    }

    public enum ListType
    {
        Add, Remove, Unpack
    }
 }
