// Stand-in for Unity's WWW: a real request to the URL it is given (http/https through
// System.Net.Http, file:// read from disk), run in the background; text, bytes, error, progress and
// the response headers (upper-case names, the status line under "STATUS") as Unity gives them.
// A coroutine that yields it waits until it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable, IWaitable
    {
        static readonly HttpClient s_client = new HttpClient();
        // LoadFromCacheOrDownload's cache: what was fetched, by URL and version.
        static readonly Dictionary<string, byte[]> s_cache = new Dictionary<string, byte[]>();

        readonly string m_url;
        readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        readonly object m_lock = new object();
        byte[] m_bytes;
        string m_error;
        Dictionary<string, string> m_headers = new Dictionary<string, string>();
        long m_received;
        long m_total = -1;
        volatile bool m_done;
        AssetBundle m_assetBundle;

        public WWW(string url) : this(url, null, null, null) { }

        // A form makes the request a POST of its fields.
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheKey)
        {
            m_url = url;
            Task.Run(() => Fetch(postData, headers, cacheKey));
        }

        public string url { get { return m_url; } }
        public bool isDone { get { return m_done; } }
        bool IWaitable.KeepWaiting { get { return !m_done; } }
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        // The share of the body received, 0 until the size is known, 1 when done.
        public float progress
        {
            get
            {
                if (m_done)
                    return 1f;
                lock (m_lock)
                    return m_total > 0 ? Mathf.Clamp01((float)m_received / m_total) : 0f;
            }
        }

        // Null unless the request failed; an HTTP error status gives e.g. "404 Not Found".
        public string error { get { return m_done ? m_error : null; } }
        public byte[] bytes { get { return m_done && m_bytes != null ? m_bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders
        {
            get { lock (m_lock) return new Dictionary<string, string>(m_headers); }
        }

        // The body as an asset bundle, once it has arrived without error.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_done || m_error != null)
                    return null;
                if (m_assetBundle == null)
                    m_assetBundle = new AssetBundle { name = Path.GetFileName(m_url) };
                return m_assetBundle;
            }
        }

        // Stops a request that is still running; it then ends with an error.
        public void Dispose() { m_cancel.Cancel(); }

        // A copy cached under the URL and version is used again; anything else is fetched and kept.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, null, null, url + "#" + version);
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
        public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }

        void Fetch(byte[] postData, Dictionary<string, string> headers, string cacheKey)
        {
            try
            {
                byte[] cached = null;
                if (cacheKey != null)
                    lock (s_cache)
                        s_cache.TryGetValue(cacheKey, out cached);
                if (cached != null)
                    m_bytes = cached;
                else if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    ReadFile(m_url.Substring("file://".Length));
                else
                    Download(postData, headers);
                if (cacheKey != null && m_error == null)
                    lock (s_cache)
                        s_cache[cacheKey] = m_bytes;
            }
            catch (Exception e)
            {
                Exception cause = e is AggregateException && e.InnerException != null ? e.InnerException : e;
                m_error = m_cancel.IsCancellationRequested ? "Aborted" : cause.Message;
            }
            m_done = true;
        }

        void ReadFile(string path)
        {
            if (!File.Exists(path))
            {
                m_error = "Couldn't open file " + path;
                return;
            }
            m_bytes = File.ReadAllBytes(path);
            lock (m_lock)
                m_received = m_total = m_bytes.Length;
        }

        void Download(byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            using (HttpResponseMessage response = s_client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_cancel.Token).Result)
            {
                string status = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                lock (m_lock)
                {
                    m_headers["STATUS"] = status;
                    foreach (var h in response.Headers)
                        m_headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers)
                        m_headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_total = response.Content.Headers.ContentLength ?? -1;
                }
                var body = new MemoryStream();
                using (Stream stream = response.Content.ReadAsStreamAsync(m_cancel.Token).Result)
                {
                    var buffer = new byte[16384];
                    int n;
                    while ((n = stream.ReadAsync(buffer, 0, buffer.Length, m_cancel.Token).Result) > 0)
                    {
                        body.Write(buffer, 0, n);
                        lock (m_lock)
                            m_received += n;
                    }
                }
                m_bytes = body.ToArray();
                if ((int)response.StatusCode >= 400)
                    m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        internal static void Reset()
        {
            lock (s_cache)
                s_cache.Clear();
        }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
}
