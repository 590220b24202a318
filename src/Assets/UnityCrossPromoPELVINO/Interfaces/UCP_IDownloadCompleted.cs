/*
 * Declares the DownloadCompleted event, carrying download event args with an object payload.
 */
using System;
using Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IDownloadCompleted
    {
        event EventHandler<UCP_DownloadEventArgsGeneric<object>> DownloadCompleted;
    }
}
