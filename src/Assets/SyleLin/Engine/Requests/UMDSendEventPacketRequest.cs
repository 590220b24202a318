/*
 * Sends one event package to the single-event endpoint and reports the result through the
 * OnCompleted and OnError events. The body comes from the configured serializer, which for MD20
 * packages updates the repeat count and send time on every call. The bulk request also uses
 * GetBody and GetHeaders to embed this request in a multipart batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Engine.Interfaces;
using UnityEngine;

namespace Assets.SyleLin.Engine.Requests
{
    /// <summary>
    /// Request to the backend
    /// </summary>
    public class UMDSendEventPacketRequest : UMDRequest
    {
        public UMDSendEventPacketRequest(IUMDSendEventPacketRequestOptions options, UMDEventPackage eventPackage)
            : base(options)
        {
            EventPackage = eventPackage;
        }
        
        public UMDEventPackage EventPackage { get; private set; }

        internal override string RequestEndPoint
        {
            get { return UMDConstant.LogEndpoint; }
        }

        /// <summary>
        /// Each call serializes again and so advances the package's repeat count; call it once per
        /// actual send.
        /// </summary>
        internal byte[] GetBody()
        {
            var postData = new byte[0]; //протокол 2.0
            using (var mem = new MemoryStream())
            {
                Options.EventPackageSerializer.UpdateParametersAndGetDataToSend(mem, EventPackage);
                postData = mem.ToArray();
            }

            return postData;
        }

        /// <summary>
        /// postData is not read; every body gets the same header set.
        /// </summary>
        internal Dictionary<string, string> GetHeaders(byte[] postData = null)
        {
            return new Dictionary<string, string> {
                {"Content-Type", "application/octet-stream"},
            };
        }

        /// <summary>
        /// Отправить асинхронно
        /// </summary>
        public void RunAsync()
        {
            try
            {
                var body = GetBody();
                var headers = GetHeaders(body);

                var www = new WWW(RequestUrl, body, headers);
                Options.UnityHelper.StartCoroutine(WaitResponse(www));
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the library tag; OnError is not raised for them.
                UMDLogger.LogError(UMDConstant.UMDTag, string.Format("UMDSendEventPacketRequest.RunAsync Exception: {0}", ex), 1);
            }
        }

        /// <summary>
        /// The response text is not used; any 2xx answer counts as completion.
        /// </summary>
        protected override void OnDataReady(string result)
        {
            RegisterCompleted();
        }

        public event EventHandler OnError;

        internal override void RegisterError()
        {
            // Raised only when handlers are attached; with none, the failure is not reported
            // anywhere else.
            if (OnError != null)
            {
                OnError(this, EventArgs.Empty);
            }
        }

        public event EventHandler OnCompleted;

        internal void RegisterCompleted()
        {
            if (OnCompleted != null)
            {
                OnCompleted(this, EventArgs.Empty);
            }
        }
    }
}
