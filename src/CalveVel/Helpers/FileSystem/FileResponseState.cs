/*
 * The outcome of a file request, passed as the first argument of the GetFileAsString callback; Ok
 * is zero.
 */
using UnityEngine;

namespace CalveVel.Helpers.FileSystem
{
    public enum FileResponseState
    {
        Ok,
        NoInternet,
        NotFound,
        Error,
    }
}
