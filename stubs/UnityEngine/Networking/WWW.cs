// Stand-in for UnityEngine.WWW: a web request (GET, or POST with a body) over HttpClient that a coroutine
// can wait on; text, bytes, error and response headers once done.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        readonly WebTransfer m_Transfer = new WebTransfer();
        AssetBundle m_AssetBundle;

        public WWW(string url)
        {
            m_Url = url;
            m_Transfer.Start(url, "GET", null, null, 0, null);
        }

        public WWW(string url, WWWForm form)
        {
            m_Url = url;
            m_Transfer.Start(url, "POST", form.data, form.headers, 0, null);
        }

        public WWW(string url, byte[] postData)
        {
            m_Url = url;
            m_Transfer.Start(url, postData != null ? "POST" : "GET", postData, null, 0, null);
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            m_Transfer.Start(url, postData != null ? "POST" : "GET", postData, headers, 0, null);
        }

        /// <summary>No bundle cache is kept: the bundle is fetched each time; the version is not used.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public override bool keepWaiting { get { return !isDone; } }

        public string url { get { return m_Url; } }

        public bool isDone { get { return m_Transfer.IsDone; } }

        public float progress { get { return m_Transfer.DownloadProgress; } }

        public string error { get { return isDone ? m_Transfer.Error : null; } }

        public byte[] bytes { get { return m_Transfer.Body; } }

        public string text
        {
            get
            {
                if (!isDone) return string.Empty;
                byte[] body = m_Transfer.Body;
                int start = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(body, start, body.Length - start);
            }
        }

        /// <summary>The server's headers under upper-case names, plus "STATUS" holding the status line, as Unity's WWW gives them.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                if (!isDone || m_Transfer.ResponseHeaders == null) return result;
                foreach (KeyValuePair<string, string> h in m_Transfer.ResponseHeaders)
                    result[h.Key.ToUpperInvariant()] = h.Value;
                if (m_Transfer.StatusLine != null)
                    result["STATUS"] = m_Transfer.StatusLine;
                return result;
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2);
                if (isDone) tex.LoadImage(m_Transfer.Body);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (isDone && tex != null) tex.LoadImage(m_Transfer.Body);
        }

        /// <summary>The downloaded bundle; the stand-in's bundles hold no assets.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || !string.IsNullOrEmpty(m_Transfer.Error)) return null;
                if (m_AssetBundle == null) m_AssetBundle = new AssetBundle(m_Url);
                return m_AssetBundle;
            }
        }

        public void Dispose()
        {
            m_Transfer.Abort();
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }
}
