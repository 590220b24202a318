/*
 * Describes a server call that is started with Send. Its Status moves through the stages None,
 * Uploading and Finished, and its outcome is reported through the Success event or the Error
 * event.
 */
using System;
using System.Collections.Generic;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Models.Response.Error;

namespace Melteria.XsfClient.Engine.Requests
{
    public interface IRequest
    {
        RequestStatus Status { get; }

        void Send();

        IDictionary<string, string> PostParams { get; }

        string Url { get; }

        event EventHandler<ResponseSuccessEventArgs> Success;

        event EventHandler<ResponseErrorEventArgs> Error;
    }

    /// <summary>
    /// None is zero, so a status that has never been set reads as None.
    /// </summary>
    public enum RequestStatus
    {
        None = 0,
        Uploading,
        Finished,
    }
}
