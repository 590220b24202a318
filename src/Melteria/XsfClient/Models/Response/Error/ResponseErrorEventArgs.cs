/*
 * Event data for a failed request. It carries the error message and the numeric response code as
 * readonly fields set once in the constructor.
 */
using System;

namespace Melteria.XsfClient.Models.Response.Error
{
    public class ResponseErrorEventArgs : EventArgs
    {
        public readonly string Error;
        public readonly int ResponseCode;

        public ResponseErrorEventArgs(int rc, string error)
        {
            Error = error;
            ResponseCode = rc;
        }
    }
}
