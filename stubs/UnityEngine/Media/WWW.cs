// Stand-in for the Unity engine: WWW, WWWForm and the host redirection the Player sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class HostRedirect
    {
        static readonly Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void Add(string host, string baseUrl) { lock (map) map[host] = baseUrl.TrimEnd('/'); }
        public static void Clear() { lock (map) map.Clear(); }

        public static string Rewrite(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri u) || u.IsFile) return url;
            lock (map)
                foreach (var kv in map)
                    if (u.Host.Equals(kv.Key, StringComparison.OrdinalIgnoreCase) || u.Host.EndsWith("." + kv.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        string b = kv.Value;
                        if (u.Scheme == "ws" || u.Scheme == "wss") b = Regex.Replace(b, "^http", "ws");
                        return b + u.PathAndQuery;
                    }
            return url;
        }
    }

    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields) sb.Append(sb.Length > 0 ? "&" : "").Append(Uri.EscapeDataString(f.name)).Append('=').Append(Uri.EscapeDataString(f.value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = System.Net.DecompressionMethods.All }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly int startFrame = Time.frameCount;
        volatile bool finished;
        byte[] body;
        string err;
        long expected = -1, received;
        readonly string cacheFile;
        AssetBundle bundle;

        public string url { get; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            this.url = url;
            this.cacheFile = cacheFile;
            Task.Run(() => Run(postData, headers));
        }

        async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (cacheFile != null && File.Exists(cacheFile)) { SetBody(File.ReadAllBytes(cacheFile)); return; }
                string local = LocalPath(url);
                if (local != null)
                {
                    if (File.Exists(local)) SetBody(File.ReadAllBytes(local));
                    else err = "Couldn't open file " + local;
                    return;
                }
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, HostRedirect.Rewrite(url));
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                    foreach (var h in headers)
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using var resp = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                lock (responseHeaders)
                {
                    responseHeaders["STATUS"] = "HTTP/" + resp.Version.ToString(2) + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (var h in resp.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) responseHeaders[h.Key] = string.Join(", ", h.Value);
                }
                expected = resp.Content.Headers.ContentLength ?? -1;
                var ms = new MemoryStream();
                using (var s = await resp.Content.ReadAsStreamAsync(cancel.Token))
                {
                    var buf = new byte[65536];
                    int n;
                    while ((n = await s.ReadAsync(buf, 0, buf.Length, cancel.Token)) > 0) { ms.Write(buf, 0, n); received += n; }
                }
                body = ms.ToArray();
                if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                else if (cacheFile != null) { Directory.CreateDirectory(Path.GetDirectoryName(cacheFile)); File.WriteAllBytes(cacheFile, body); }
            }
            catch (Exception e) { err = e is OperationCanceledException ? "Aborted" : e.Message; }
            finally { finished = true; }
        }

        void SetBody(byte[] b) { body = b; expected = received = b.Length; }

        static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
            if (url.StartsWith("/") || Path.IsPathRooted(url) && !url.Contains("://")) return url;
            return null;
        }

        public bool isDone => finished && Time.frameCount > startFrame;
        public override bool keepWaiting => !isDone;
        public float progress => isDone ? 1f : expected > 0 ? (float)received / expected * 0.99f : 0f;
        public int bytesDownloaded => (int)received;
        public string error => isDone ? err : null;
        public byte[] bytes => isDone && body != null ? body : new byte[0];
        public string text
        {
            get
            {
                if (!isDone || body == null) return "";
                int skip = body.Length >= 3 && body[0] == 0xEF && body[1] == 0xBB && body[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(body, skip, body.Length - skip);
            }
        }
        public Texture2D texture { get { var t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }
        /// <summary>
        /// When the bytes are not a readable image, this stub calls SetBlank(8, 8) on the texture,
        /// whereas Unity fills it with a small red question-mark image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex) { if (!tex.LoadImage(bytes)) tex.SetBlank(8, 8); }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && err == null) bundle = AssetBundle.LoadFromMemory(bytes);
                return bundle;
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => LoadFromCacheOrDownload(url, version, 0);
        /// <summary>
        /// The crc argument is ignored in this stub, unlike Unity, which fails the bundle load when
        /// a nonzero CRC does not match.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url, null, null, Caching.FileFor(url, version));

        public void Dispose() { if (!finished) cancel.Cancel(); }
    }
}
