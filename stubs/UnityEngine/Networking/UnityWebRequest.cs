// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityWebRequestAsyncOperation: a web request over
// HttpClient (file:// URLs read the file) that runs while the frame loop goes on.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone { get { return webRequest.isDone; } }

        public override float progress { get { return webRequest.downloadProgress; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        public static string EscapeURL(string s)
        {
            return WWW.EscapeURL(s);
        }

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>();
        WebTransfer m_Transfer;
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (KeyValuePair<string, string> h in formData.headers)
                request.SetRequestHeader(h.Key, h.Value);
            return request;
        }

        /// <summary>The string is sent as it is (UTF-8), as a url-encoded form body.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? string.Empty)));
            request.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return request;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbHEAD, new DownloadHandlerBuffer(), null);
        }

        public string url { get; set; }
        public string method { get; set; }
        /// <summary>Whole-request limit in seconds; 0 means none.</summary>
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return m_Transfer != null && m_Transfer.IsDone; } }
        public bool isNetworkError { get { return isDone && m_Transfer.IsNetworkError; } }
        public bool isHttpError { get { return isDone && !m_Transfer.IsNetworkError && m_Transfer.ResponseCode >= 400; } }
        public string error { get { return isDone ? m_Transfer.Error : null; } }
        public long responseCode { get { return m_Transfer != null ? m_Transfer.ResponseCode : 0; } }
        public ulong downloadedBytes { get { return m_Transfer != null ? m_Transfer.DownloadedBytes : 0; } }
        public float downloadProgress { get { return m_Transfer != null ? m_Transfer.DownloadProgress : 0f; } }

        public void SetRequestHeader(string name, string value)
        {
            m_RequestHeaders[name] = value;
        }

        public string GetRequestHeader(string name)
        {
            string value;
            return m_RequestHeaders.TryGetValue(name, out value) ? value : null;
        }

        public string GetResponseHeader(string name)
        {
            if (m_Transfer == null || m_Transfer.ResponseHeaders == null) return null;
            foreach (KeyValuePair<string, string> h in m_Transfer.ResponseHeaders)
                if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
            return null;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            if (m_Transfer == null || m_Transfer.ResponseHeaders == null) return null;
            return new Dictionary<string, string>(m_Transfer.ResponseHeaders, StringComparer.OrdinalIgnoreCase);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            EngineLoop.WatchOperation(m_Operation);
            m_Transfer = new WebTransfer();
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            Dictionary<string, string> headers = new Dictionary<string, string>(m_RequestHeaders);
            if (uploadHandler != null && uploadHandler.contentType != null && !headers.ContainsKey("Content-Type"))
                headers["Content-Type"] = uploadHandler.contentType;
            DownloadHandler handler = downloadHandler;
            WebTransfer transfer = m_Transfer;
            if (handler != null) handler.m_Transfer = transfer;
            m_Transfer.Start(url, method, body, headers, timeout, data =>
            {
                if (handler != null) handler.Receive(data, transfer);
            });
            return m_Operation;
        }

        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public void Abort()
        {
            if (m_Transfer != null) m_Transfer.Abort();
            if (downloadHandler != null) downloadHandler.OnAbort();
        }

        public void Dispose()
        {
            if (m_Transfer != null && !m_Transfer.IsDone) Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
            if (uploadHandler != null) uploadHandler.Dispose();
        }
    }
}
