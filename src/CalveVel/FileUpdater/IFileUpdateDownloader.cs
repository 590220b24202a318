/*
 * Init takes a host MonoBehaviour; GetFiles takes a string-keyed request dictionary and a callback
 * with two strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalveVel.FileUpdater
{
    public interface IFileUpdateDownloader
    {
        void Init(MonoBehaviour parentObject);
        void GetFiles(Dictionary<string, FileUpdateRequestItem> filesDict,
                      Action<string, string> fileLoadedCallback);
    }
}
