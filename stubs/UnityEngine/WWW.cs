// Stand-in for the Unity engine: WWW over real HTTP (HttpClient, GET/POST with headers, in the background) and
// file: / jar:file://…!/assets/ URLs (read at once from the disk, the latter from StreamingAssets); WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        internal static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };
        static int pending;
        /// <summary>Requests in flight (WWW and the web view plug-in); the host runs frames until it is 0.</summary>
        public static int Pending => Volatile.Read(ref pending);
        internal static void Begin() => Interlocked.Increment(ref pending);
        internal static void End() => Interlocked.Decrement(ref pending);

        /// <summary>
        /// Where hosts the code names are reached on this machine: a host pattern ("name" or "*.domain") to a base
        /// URL ("http://127.0.0.1:8085"); a request to a matching host goes to the base, path and query kept.
        /// Every request (WWW and the web view) goes through it. The Player fills it from its settings.
        /// </summary>
        public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal static Uri MapHost(Uri address)
        {
            foreach (var entry in HostMap)
            {
                bool match = entry.Key.StartsWith("*.")
                    ? address.Host.EndsWith(entry.Key.Substring(1), StringComparison.OrdinalIgnoreCase)
                    : address.Host.Equals(entry.Key, StringComparison.OrdinalIgnoreCase);
                if (match)
                    return new Uri(entry.Value.TrimEnd('/') + address.PathAndQuery);
            }
            return address;
        }

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        byte[] data = new byte[0];
        string failure;
        volatile bool done;

        public string url { get; }
        public bool isDone => done;
        /// <summary>
        /// Progress here is only 0 until the request ends and 1 after it, whereas Unity's WWW
        /// reports the fraction downloaded so far.
        /// </summary>
        public float progress => done ? 1f : 0f;
        public string error => done ? failure : null;
        public byte[] bytes => done ? data : new byte[0];
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // every reply the app reads as text is UTF-8 (the backend stand-in's JSON)
        public string text => done ? Encoding.UTF8.GetString(data) : "";

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                // jar:file://<dataPath>!/assets/<name>: the APK's assets are the StreamingAssets folder
                int i = url.IndexOf("!/assets/", StringComparison.Ordinal);
                ReadFile(i < 0 ? url : Path.Combine(Application.streamingAssetsPath, url.Substring(i + 9)));
            }
            else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                ReadFile(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7) : url.Substring(5));
            else
                Send(postData, headers);
        }

        void ReadFile(string path)
        {
            try { data = File.ReadAllBytes(Uri.UnescapeDataString(path)); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            { failure = "Couldn't open file " + path; }
            done = true;
        }

        void Send(byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, MapHost(new Uri(url)));
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                failure = "<url> malformed";
                done = true;
                return;
            }
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
                foreach (var h in headers)
                {
                    if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            Begin();
            System.Threading.Tasks.Task.Run(async () =>
            {
                var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                try
                {
                    using (request)
                    using (var reply = await Http.SendAsync(request, cancel.Token))
                    {
                        data = await reply.Content.ReadAsByteArrayAsync(cancel.Token);
                        received["STATUS"] = "HTTP/" + reply.Version.ToString(2) + " " + (int)reply.StatusCode + " " + reply.ReasonPhrase;
                        foreach (var h in reply.Headers) received[h.Key] = string.Join(", ", h.Value);
                        foreach (var h in reply.Content.Headers) received[h.Key] = string.Join(", ", h.Value);
                        if ((int)reply.StatusCode >= 400) failure = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                    }
                }
                catch (OperationCanceledException) { failure = cancel.IsCancellationRequested ? "aborted" : "timed out"; }
                catch (Exception e) { failure = "Couldn't connect to host: " + (e.InnerException?.Message ?? e.Message); }
                responseHeaders = received;
                done = true;
                End();
            });
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex != null) tex.LoadImage(bytes);
        }

        public void Dispose()
        {
            if (!done) cancel.Cancel();
        }
    }

    public class WWWForm
    {
        readonly StringBuilder body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (body.Length > 0) body.Append('&');
            body.Append(System.Net.WebUtility.UrlEncode(fieldName)).Append('=').Append(System.Net.WebUtility.UrlEncode(value ?? ""));
        }

        public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
    }
}
