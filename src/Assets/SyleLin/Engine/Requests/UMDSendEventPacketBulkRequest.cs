/*
 * Sends several single event requests as one multipart/mixed POST to the bulk endpoint and splits
 * the combined answer back among them. RunAsync asks each sub-request for its body and headers and
 * wraps them as an embedded HTTP request in its own part. When the outer response is 2xx,
 * OnDataReady scans the answer for successive status lines and hands the n-th result to the n-th
 * sub-request; an outer failure is passed to every sub-request as an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Tools;
using UnityEngine;

namespace Assets.SyleLin.Engine.Requests
{
    public class UMDSendEventPacketBulkRequest : UMDRequest
    {
        private readonly UMDSendEventPacketRequest[] _requests;

        public UMDSendEventPacketBulkRequest(IUMDSendEventPacketRequestOptions options, UMDSendEventPacketRequest[] requests)
            : base(options)
        {
            _requests = requests;
        }

        internal override string RequestEndPoint
        {
            get { return UMDConstant.LogBulkEndpoint; }
        }

        internal override void RegisterError()
        {
            foreach (var request in _requests)
                request.RegisterError();
        }

        /// <summary>
        /// Takes the text between the blank line that ends a part's headers and the next line
        /// break, e.g. a status line, one header line, a blank line, then "ok" and a line break
        /// yields "ok". Tries CRLF separators first, then bare LF, and returns empty when neither
        /// matches.
        /// </summary>
        private string GetSubResposeText(string content)
        {
            var n0 = content.IndexOf("\r\n\r\n", StringComparison.InvariantCulture) + 4;
            var n1 = n0 - 1 + content.Substring(n0).IndexOf("\r\n", StringComparison.InvariantCulture);
            if (n0 >= 0 && n1 > n0)
            {
                return content.Substring(n0, n1 - n0 + 1);
            }
            
            n0 = content.IndexOf("\n\n", StringComparison.InvariantCulture) + 2;
            n1 = n0 - 1 + content.Substring(n0).IndexOf("\n", StringComparison.InvariantCulture);
            if (n0 >= 0 && n1 > n0)
            {
                return content.Substring(n0, n1 - n0 + 1);
            }
            return string.Empty;
        }


        /// <summary>
        /// Each pass records the code of the next status line, cuts the string to just after
        /// "HTTP/1.1 " so the next search finds the following part, then fills the text and, for
        /// non-2xx codes, the first line as error. Parts coded 200 then 500 give two entries, the
        /// second with an error such as "500 Internal Server Error".
        /// </summary>
        private UMDResponseData[] GetResultCodesForSubRequests(string result)
        {
            var list = new List<UMDResponseData>();
            var code = 0;            
            var n = TryGetResponseHttpCode(result, ref code);
            while (n >= 0)
            {
                var rd = new UMDResponseData{ HttpCode = code};
                list.Add(rd);
                result = result.Substring(n);
                rd.Text = GetSubResposeText(result);
                rd.Error = IsResponseHttpCodeOk(rd.HttpCode) ? null : GetResponseHttpError(result);
                n = TryGetResponseHttpCode(result, ref code);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Results are matched to sub-requests by position only; a missing part gives
        /// UMDResponseData.Zero and so an error, while extra parts are ignored.
        /// </summary>
        protected override void OnDataReady(string result)
        {
            var resultCodes = GetResultCodesForSubRequests(result);
            for (var i = 0; i < _requests.Length; ++i)
            {
                var subRequest = _requests[i];
                
                var responseData = resultCodes.Length <= i ? UMDResponseData.Zero : resultCodes[i];

                subRequest.ResponseReady(true, responseData.HttpCode, responseData.Text, responseData.Error);
            }
        }

        public void RunAsync()
        {            
            try
            {
                // Random boundary that must not occur inside any part; it is repeated in the
                // Content-Type header below.
                var separator = string.Format("==============={0}==",
                    UMDTools.GetRandomString(19));
                // One id per batch; each part's Content-ID appends its 1-based index.
                var guid = UMDTools.GetUniqueID();
                byte[] body;
                using (var mem = new MemoryStream())
                {
                    for (var i = 0; i < _requests.Length; ++i)
                    {
                        var subRequest = _requests[i];

                        // GetBody serializes through the configured serializer, which for MD20
                        // packages also advances the repeat count and send time, so building the
                        // batch counts as a send for every contained event.
                        var subRequestBody = subRequest.GetBody();
                        var subRequestHeaders = subRequest.GetHeaders(subRequestBody);

                        var sb = new StringBuilder();
                        sb.AppendFormat("--{0}\r\n", separator);
                        sb.Append("Content-Type: application/http\r\n");
                        sb.Append("Content-Transfer-Encoding: binary\r\n");
                        sb.AppendFormat("Content-ID: <{0}+{1}>\r\n", guid, i + 1);
                        sb.Append("\r\n");
                        // The request line carries only the endpoint path, not the full URL.
                        sb.AppendFormat("POST {0} HTTP/1.1\r\n", subRequest.RequestEndPoint);
                        foreach (var header in subRequestHeaders)
                        {
                            sb.AppendFormat("{0}: {1}\r\n", header.Key, header.Value);
                        }
                        sb.Append("\r\n");

                        // Header text is UTF-8 encoded and followed by the raw binary body, then a
                        // CRLF before the next boundary.
                        var sbBytes = Encoding.UTF8.GetBytes(sb.ToString());
                        mem.Write(sbBytes, 0, sbBytes.Length);
                        mem.Write(subRequestBody, 0, subRequestBody.Length);
                        sbBytes = Encoding.UTF8.GetBytes("\r\n");
                        mem.Write(sbBytes, 0, sbBytes.Length);
                    }

                    // The closing boundary with trailing dashes ends the multipart body.
                    var footerBytes = Encoding.UTF8.GetBytes(string.Format("--{0}--", separator));
                    mem.Write(footerBytes, 0, footerBytes.Length);

                    body = mem.ToArray();
                }

                var headers = new Dictionary<string, string> {
                    { "Content-Type", "multipart/mixed; boundary=\"" + separator + "\"" },
                };

                var www = new WWW(RequestUrl, body, headers);

                Options.UnityHelper.StartCoroutine(WaitResponse(www));
            }
            catch (Exception ex)
            {
                // A failure while building or starting is only logged; no sub-request receives
                // OnError.
                LogError(string.Format("UMDSendEventPacketBulkRequest.RunAsync Exception: {0}", ex));
            }
        }
    }
}
