// Stand-in of the Unity engine (not Unity): WWW over HttpClient. file:// URLs read the file. The
// environment variable UNITY_WWW_HOST_MAP ("host=http://127.0.0.1:5000;other=...") points a host
// that the code names at another address, such as the server stand-in on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task task;
        readonly int startFrame;
        byte[] data;
        string failure;
        AssetBundle bundle;
        bool disposed;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            startFrame = Time.frameCount;
            task = Run(MapHost(url), postData, headers);
        }

        public string url { get; }

        /// <summary>True once the transfer ended, on a frame after the one that started it.</summary>
        public bool isDone { get { return task.IsCompleted && Time.frameCount > startFrame; } }

        public string error { get { return isDone ? failure : null; } }

        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public int size { get { return bytes.Length; } }

        public float progress { get { return isDone ? 1f : 0f; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && failure == null) bundle = AssetBundle.FromZip(data);
                return bundle;
            }
        }

        public void Dispose()
        {
            // Dispose in this stub only sets the flag and drops the data, so the request itself
            // keeps running to its end, unlike Unity, whose Dispose aborts a download that is
            // still in progress.
            disposed = true;
            data = null;
        }

        internal static string MapHost(string url)
        {
            string map = Environment.GetEnvironmentVariable("UNITY_WWW_HOST_MAP");
            if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) return url;
            foreach (var pair in map.Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
            {
                if (string.Equals(pair[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    return pair[1].Trim().TrimEnd('/') + uri.PathAndQuery;
                }
            }
            return url;
        }

        async Task Run(string target, byte[] postData, Dictionary<string, string> headers)
        {
            Interlocked.Increment(ref PlayerLoop.transfersInFlight);
            await Task.Yield();
            try
            {
                if (target.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    data = File.ReadAllBytes(new Uri(target).LocalPath);
                    return;
                }
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                if (headers != null)
                {
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        else
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (postData != null && request.Content.Headers.ContentType == null)
                {
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using (var response = await client.SendAsync(request))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    if (disposed) return;
                    data = body;
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                Interlocked.Decrement(ref PlayerLoop.transfersInFlight);
            }
        }
    }

    public sealed class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public void AddField(string fieldName, string value)
        {
            fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));
        }

        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }
}
