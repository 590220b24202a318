/*
 * Sends one request for each SendRequest call and passes its outcome to the caller's callbacks.
 * The request is built from Protocol, the model's post parameters and the headers, which
 * subclasses may extend, and is then queued on the request storage instead of being sent directly.
 * On a transport error, the error args go straight to onError. On a reply, the body is parsed as
 * JSON once and its code is checked, and only a zero code reaches the parser and onSuccess.
 */
using System;
using System.Collections.Generic;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Exceptions;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Parsers;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Models.Response.Error;

namespace Melteria.XsfClient.Modules
{
    /// <summary>
    /// Builds a request under Protocol, queues it, and on reply reads the response code: zero goes
    /// through the parser to onSuccess, anything else to onError with that code.
    /// </summary>
    public abstract class XsfBaseModule<TRequestModel, TResponseModel> : IXsfModule<TRequestModel, TResponseModel>
        where TRequestModel : RequestModel
    {
        private readonly IModuleDependencies _dependencies;
        private readonly IResponseParser<TResponseModel> _parser;

        protected XsfBaseModule(IModuleDependencies dependencies, IResponseParser<TResponseModel> parser)
        {
            _dependencies = dependencies;
            _parser = parser;
        }

        protected abstract string Protocol { get; }

        public void SendRequest(TRequestModel model, Action<TResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError = null)
        {
            // The headers are gathered at this point, so an authorized module adds the cookie
            // stored when the request is built.
            var request = _dependencies.RequestFactory.BuildRequest(Protocol, GetPostParameters(model), GetHeaders(), model.SendRawPostData);

            // Both handlers are attached before EnqueueRequest, so they are in place whenever the
            // storage carries the request out.
            request.Success += (sender, e) =>
            {
                var json = new JSONObject(e.ResponseText);
                var rc = GetResponseCode(json);
                // A nonzero code, such as 31 for an unvalidated purchase, is logged and reported
                // with the raw body, and the parser is skipped.
                if (rc != 0)
                {
                    Log(string.Format("{0}: rc {1}: {2}", Protocol, rc, e.ResponseText));
                    if (onError != null)
                    {
                        onError(new ResponseCodedErrorEventArgs(rc, e.ResponseText));
                    }

                    return;
                }

                TResponseModel response;
                try
                {
                    response = _parser.Parse(e.ResponseText, json, e.ResponseHeaders);
                }
                catch (ResponseParsingException exception)
                {
                    Log(exception.Message);
                    if (onError != null)
                    {
                        onError(new ResponseErrorEventArgs(-1, exception.Message));
                    }

                    return;
                }

                // Both callbacks are optional, and a null one is skipped.
                if (onSuccess != null)
                {
                    onSuccess(response);
                }
            };

            request.Error += (sender, e) =>
            {
                Log(string.Format("{0}: {1}", Protocol, e.Error));
                if (onError != null)
                {
                    onError(e);
                }
            };

            // The request is only queued here, and its callbacks run when the storage processes
            // it.
            _dependencies.RequestStorage.EnqueueRequest(request);
        }

        /// <summary>
        /// Overridable; by default the model supplies its own post parameters.
        /// </summary>
        protected virtual IDictionary<string, string> GetPostParameters(TRequestModel model)
        {
            return model.GetPostParameters();
        }

        protected virtual Dictionary<string, string> GetHeaders()
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Zero is success; a reply without an "rc" field counts as success here.
        /// </summary>
        protected virtual int GetResponseCode(JSONObject obj)
        {
            var rc = 0;
            obj.GetField(ref rc, "rc");
            return rc;
        }

        private void Log(string message)
        {
            _dependencies.Logger.Log(message);
        }
    }
}
