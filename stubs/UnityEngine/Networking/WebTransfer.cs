// Stand-in for Unity's native web transport behind WWW and UnityWebRequest: one request over
// System.Net.Http.HttpClient (or a file read for file:// URLs), run on the thread pool so the frame loop goes on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebTransfer
    {
        static readonly HttpClient s_Client = CreateClient();

        readonly object m_Lock = new object();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        bool m_Aborted;
        long m_DownloadedBytes;
        long m_ContentLength = -1;
        MemoryStream m_Buffer;

        public string Error { get; private set; }
        public long ResponseCode { get; private set; }
        public bool IsNetworkError { get; private set; }
        public bool Aborted { get { return m_Aborted; } }
        public Dictionary<string, string> ResponseHeaders { get; private set; }
        public string StatusLine { get; private set; }
        public bool IsDone { get { return m_Done; } }
        public ulong DownloadedBytes { get { return (ulong)Interlocked.Read(ref m_DownloadedBytes); } }

        public float DownloadProgress
        {
            get
            {
                if (m_Done) return 1f;
                long total = Interlocked.Read(ref m_ContentLength);
                if (total <= 0) return 0f;
                return Mathf.Clamp01((float)Interlocked.Read(ref m_DownloadedBytes) / total);
            }
        }

        /// <summary>The body received so far (all of it once done), or an empty array.</summary>
        public byte[] Body
        {
            get
            {
                lock (m_Lock)
                    return m_Buffer != null ? m_Buffer.ToArray() : new byte[0];
            }
        }

        static HttpClient CreateClient()
        {
            HttpClient client = new HttpClient();
            client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
            return client;
        }

        /// <summary>Starts the transfer. onBody, when given, receives the whole body once it has arrived (on the worker thread).</summary>
        public void Start(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds, Action<byte[]> onBody)
        {
            if (timeoutSeconds > 0)
                m_Cancel.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            Task.Run(() => Run(url, method, body, headers, onBody));
        }

        public void Abort()
        {
            if (m_Done) return;
            m_Aborted = true;
            m_Cancel.Cancel();
        }

        async Task Run(string url, string method, byte[] body, IDictionary<string, string> headers, Action<byte[]> onBody)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                {
                    Fail("Cannot resolve destination host");
                    return;
                }
                if (uri.IsFile)
                {
                    RunFile(uri, onBody);
                    return;
                }
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (body != null)
                        request.Content = new ByteArrayContent(body);
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (h.Key == null || h.Value == null) continue;
                            if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                            if (request.Content == null) request.Content = new ByteArrayContent(new byte[0]);
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token).ConfigureAwait(false))
                    {
                        Dictionary<string, string> received = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                            received[h.Key] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                            received[h.Key] = string.Join(", ", h.Value);
                        StatusLine = string.Format("HTTP/{0}.{1} {2} {3}", response.Version.Major, response.Version.Minor, (int)response.StatusCode, response.ReasonPhrase);
                        ResponseHeaders = received;
                        ResponseCode = (int)response.StatusCode;
                        if (response.Content.Headers.ContentLength.HasValue)
                            Interlocked.Exchange(ref m_ContentLength, response.Content.Headers.ContentLength.Value);

                        lock (m_Lock)
                            m_Buffer = new MemoryStream();
                        using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                        {
                            byte[] chunk = new byte[16384];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, m_Cancel.Token).ConfigureAwait(false)) > 0)
                            {
                                lock (m_Lock)
                                    m_Buffer.Write(chunk, 0, read);
                                Interlocked.Add(ref m_DownloadedBytes, read);
                            }
                        }
                        if (ResponseCode >= 400)
                            Error = string.Format("HTTP/1.1 {0} {1}", ResponseCode, response.ReasonPhrase);
                        if (onBody != null)
                            onBody(Body);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Fail(m_Aborted ? "Request aborted" : "Request timeout");
            }
            catch (HttpRequestException)
            {
                Fail("Cannot connect to destination host");
            }
            catch (Exception e)
            {
                Fail(e.Message);
            }
            finally
            {
                m_Done = true;
            }
        }

        void RunFile(Uri uri, Action<byte[]> onBody)
        {
            string path = uri.LocalPath;
            if (!File.Exists(path))
            {
                Fail("Cannot connect to destination host");
                return;
            }
            byte[] data = File.ReadAllBytes(path);
            lock (m_Lock)
            {
                m_Buffer = new MemoryStream();
                m_Buffer.Write(data, 0, data.Length);
            }
            Interlocked.Exchange(ref m_DownloadedBytes, data.Length);
            ResponseHeaders = new Dictionary<string, string>();
            ResponseCode = 200;
            if (onBody != null)
                onBody(data);
        }

        void Fail(string error)
        {
            Error = error;
            IsNetworkError = true;
            ResponseCode = 0;
        }
    }
}
