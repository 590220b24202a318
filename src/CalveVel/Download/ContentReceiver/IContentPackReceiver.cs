/*
 * Fetches content for a change list and reports an IContentProcessResult plus an int through a
 * callback; Init takes a host MonoBehaviour and reports a bool.
 */
using System;
using UnityEngine;
using CalveVel.Download.Model;
using CalveVel.Download.Model.Components;

namespace CalveVel.Download.ContentReceiver
{
    public interface IContentPackReceiver
    {
        bool IsBusy { get; }
        void Init(MonoBehaviour parentReference, Action<bool> initComplete);
        void GetContentByPackageId(IContentChangeList changeList, Action<IContentProcessResult, int> loadedCallback);
        void Reset();
    }
}
