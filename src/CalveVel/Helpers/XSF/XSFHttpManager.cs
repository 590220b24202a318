/*
 * Turns the callback styles of an XSF server object and a file manager into one Action<HttpResult>
 * style for callers. Each request method builds a request model where needed, wraps the caller's
 * callback in success and error delegates, and hands them to the server or file manager. Both
 * delegates end in InvokeCallback, which builds an OK or Error HttpResult and passes the caller's
 * request object back unchanged. SetDependency has to run before any request, because the server
 * and file manager fields start null. Several success handlers turn an empty payload into an error
 * result.
 */
using UnityEngine;
using Boomlagoon.JSON;
using CalveVel.Helpers;
using CalveVel.Helpers.Http;
using BubbleBirds5.Encryption;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.FileSystem.Model;
using CalveVel.Helpers.XSF.Model;
using System;
using Calvevel.Xsf.ClientModules.Validation;
using Calvevel.Xsf.ClientModules.AskConfig;
using Calvevel.Xsf.ClientModules.Archive;
using Melteria.XsfClient.Models.Response.Error;
using CalveVel.Helpers.XSF.ClientModules.Time;
using CalveVel.Helpers.XSF.ClientModules.AskConfig;
using Calvevel.Xsf.Model;
using CalveVel.Helpers.XSF.ClientModules.FileLink;
using CalveVel.Helpers.XSF.ClientModules.Archive;
using CalveVel.Helpers.XSF.ClientModules.Dir;

namespace  CalveVel.Helpers.XSF
{
    /// <summary>
    /// Kept as a PermanentSingleton; its only state is the two dependencies set through
    /// SetDependency.
    /// </summary>
    public class XSFHttpManager : PermanentSingleton<XSFHttpManager>, IXsfHttpManager
    {
        private ICustomXsfServer _serverReference;

        private IFileManager _fileManager;

        public XSFHttpManager()
        {

        }

        /// <summary>
        /// Can be called again to swap dependencies; requests started afterwards use the new pair.
        /// </summary>
        public void SetDependency(ICustomXsfServer xsfServer, IFileManager fileManager)
        {
            _serverReference = xsfServer;
            _fileManager = fileManager;
        }

        public IFileManager GetFileManager()
        {
            return _fileManager;
        }

        /// <summary>
        /// Passes success.Response through as it comes, even when it is empty; only the error
        /// delegate produces an Error result.
        /// </summary>
        public void AskConfig(string configName, string platform, string uid, string version, Action<HttpResult> responseCallback, object clientRequestObject)
        {
            AskConfigRequestModel request = new AskConfigRequestModel(configName, platform, uid, version);
            Action<AskConfigResponseModel> successCallback = delegate (AskConfigResponseModel success)
            {
                InvokeCallback(responseCallback, success.Response, string.Empty, clientRequestObject);
            };

            Action<ResponseErrorEventArgs> errorCallback = delegate (ResponseErrorEventArgs error)
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            };

            _serverReference.RunAskConfigRequest(request, successCallback, errorCallback);
        }

        /// <summary>
        /// A null or empty Link becomes the error "Link string is empty", so callers never get an
        /// OK result without a link.
        /// </summary>
        public void GetRemoteFileLink(string relativeFilePath, Action<HttpResult> responseCallback, object clientRequestObject)
        {
            FileLinkRequestModel request = new FileLinkRequestModel(relativeFilePath);

            Action<FileLinkResponseModel> successCallback = delegate (FileLinkResponseModel success)
            {
                if (!string.IsNullOrEmpty(success.Link))
                {
                    InvokeCallback(responseCallback, success.Link, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "Link string is empty", clientRequestObject);
                }
            };

            Action<ResponseErrorEventArgs> errorCallback = delegate (ResponseErrorEventArgs error)
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            };

            _serverReference.RunLinkRequest(request, successCallback, errorCallback);
        }

        /// <summary>
        /// Returns the file text without checking its format; any state other than Ok becomes an
        /// error that names the state, e.g. "File receive error: " followed by the state name.
        /// </summary>
        public void GetFileAsString(string relativeFilePath, Action<HttpResult> responseCallback, object clientRequestObject, FileRequestMode requestMode = FileRequestMode.Normal)
        {
            Action<FileResponseState, string> fileCallback =
            delegate (FileResponseState responseState, string resultString)
            {
                if (responseState == FileResponseState.Ok)
                {
                    // Decrypts only when the path ends in "json", e.g. "levels/a.json"; other
                    // files are passed through as stored.
                    if (relativeFilePath.EndsWith("json"))
                    {
                        resultString = CryptoScript.Decrypt(resultString);
                    }

                    InvokeCallback(responseCallback, resultString, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, string.Format("File receive error: {0}", responseState), clientRequestObject);
                }
            };

            _fileManager.GetFileAsString(relativeFilePath, fileCallback, requestMode);
        }

        /// <summary>
        /// Unlike GetFileAsString, this always decrypts whatever the extension, then checks that
        /// the text parses as a JSON object. On success the caller receives the decrypted string,
        /// not the parsed object, so it must parse the string again to use it.
        /// </summary>
        public void GetFileAsJson(string relativeFilePath, Action<HttpResult> responseCallback, object clientRequestObject, FileRequestMode requestMode = FileRequestMode.Normal)
        {
            Action<FileResponseState, string> fileCallback =
            delegate (FileResponseState responseState, string resultString)
            {
                if (responseState == FileResponseState.Ok)
                {
                    resultString = CryptoScript.Decrypt(resultString);

                    JSONObject jsonObject = JSONObject.Parse(resultString);
                    if (jsonObject != null)
                    {
                        InvokeCallback(responseCallback, resultString, string.Empty, clientRequestObject);
                    }
                    else
                    {
                        // The error message embeds the whole decrypted text that failed to parse.
                        InvokeCallback(responseCallback, string.Empty, string.Format("Unable to parse: {0}", resultString), clientRequestObject);
                    }
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, string.Format("File receive error: {0}", responseState), clientRequestObject);
                }
            };

            _fileManager.GetFileAsString(relativeFilePath, fileCallback, requestMode);
        }

        /// <summary>
        /// On success the caller gets the whole listing JSON, with the links under "data".
        /// </summary>
        public void GetDirLinks(string relativeFolderPath, bool recursive, Action<HttpResult> responseCallback)
        {
            DirRequestModel request = new DirRequestModel(relativeFolderPath, recursive);

            Action<DirResponseModel> successCallback = delegate (DirResponseModel success)
            {
                // No request object is carried here, so the HttpResult always gets null for it.
                InvokeCallback(responseCallback, success.Response, string.Empty, null);
            };

            Action<ResponseErrorEventArgs> errorCallback = delegate (ResponseErrorEventArgs error)
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, null);
            };

            _serverReference.RunDirRequest(request, successCallback, errorCallback);
        }

        /// <summary>
        /// The file list travels as one string in the archive request; an empty RelativePath in the
        /// answer becomes an error result.
        /// </summary>
        public void GetZipLink(string fileList, Action<HttpResult> responseCallback, object clientRequestObject)
        {           
            ArchiveRequestModel request = new ArchiveRequestModel(fileList);

            Action<ArchiveResponseModel> successCallback = delegate (ArchiveResponseModel success)
            {
                if (!string.IsNullOrEmpty(success.RelativePath))
                {
                    InvokeCallback(responseCallback, success.RelativePath, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "RelativePath string is empty", clientRequestObject);
                }
            };

            Action<ResponseErrorEventArgs> errorCallback = delegate (ResponseErrorEventArgs error)
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            };

            _serverReference.RunArchiveRequest(request, successCallback, errorCallback);
        }

        /// <summary>
        /// The time request needs no request model, only the two delegates.
        /// </summary>
        public void GetServerTime(Action<HttpResult> responseCallback, object clientRequestObject)
        {
            Action<TimeResponseModel> successCallback = delegate(TimeResponseModel success)
            {
                if(!string.IsNullOrEmpty(success.RawText))
                {
                    InvokeCallback(responseCallback, success.RawText, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "RawText string is empty", clientRequestObject);
                }
            };

            Action<ResponseErrorEventArgs> errorCallback = delegate (ResponseErrorEventArgs error)
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            };

            _serverReference.RunTimeRequest(successCallback, errorCallback);
        }

        public ICustomXsfServer GetXsfServer()
        {
            return _serverReference;
        }

        /// <summary>
        /// Same shape as GetServerTime: raw text on success, with empty raw text turned into the
        /// error "RawText string is empty".
        /// </summary>
        public void ValidatePurchase(string purchaseParams, Action<HttpResult> responseCallback, object clientRequestObject)
        {
            PurchValRequestModel request = new PurchValRequestModel(purchaseParams);

            Action<PurchValResponseModel> successCallback = delegate (PurchValResponseModel success)
            {
                if (!string.IsNullOrEmpty(success.RawText))
                {
                    InvokeCallback(responseCallback, success.RawText, string.Empty, clientRequestObject);
                }
                else
                {
                    InvokeCallback(responseCallback, string.Empty, "RawText string is empty", clientRequestObject);
                }
            };

            Action<ResponseErrorEventArgs> errorCallback = delegate (ResponseErrorEventArgs error)
            {
                InvokeCallback(responseCallback, string.Empty, error.Error, clientRequestObject);
            };

            _serverReference.RunPurchValRequest(request, successCallback, errorCallback);
        }

        public void ClearAll()
        {

        }

        /// <summary>
        /// Drops the result silently when the callback is null or its target is gone. The
        /// Target.Equals(null) check catches a destroyed UnityEngine.Object, whose overridden
        /// equality reports null after destruction while the reference is still set. A callback on
        /// a static method has a null Target and is skipped too.
        /// </summary>
        private void InvokeCallback(Action<HttpResult> responseCallback, string serveResponse, string errorResponse, object requestObject)
        {
            if (responseCallback != null && responseCallback.Target != null && !responseCallback.Target.Equals(null))
            {
                // An empty error string means success: e.g. an error of "" and a response of
                // "{...}" give an OK result holding that text and no exception.
                if (string.IsNullOrEmpty(errorResponse))
                {
                    HttpResult result = new HttpResult(HttpResult.ResponseStatesEnum.OK, serveResponse, null, requestObject);
                    responseCallback(result);
                }
                else
                {
                    // Every failure, whatever its source, is tagged HttpException; no timeout or
                    // network type is chosen here.
                    var exception = new XSFHttpResultException(XSFHttpResultException.XSFHttpResultExceptionType.HttpException, errorResponse);
                    HttpResult result = new HttpResult(HttpResult.ResponseStatesEnum.Error, string.Empty, exception, requestObject);
                    responseCallback(result);
                }
            }
        }
    }
}
