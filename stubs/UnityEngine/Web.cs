// Stand-in for Unity's web classes (WWW, WWWForm, UnityEngine.Networking.UnityWebRequest, Ping, AsyncOperation):
// real requests through System.Net.Http (file:// read from disk) and System.Net.NetworkInformation.Ping.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Requests run on one shared HttpClient with no proxy, and status, body and error come from
    /// each request's single task; an AsyncOperation without a completion check counts as done at
    /// once.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> m_IsDone;
        public bool isDone { get { return m_IsDone == null || m_IsDone(); } }
    }

    internal static class WebClient
    {
        internal static readonly HttpClient s_Http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        // status code, body, error (null when a response came)
        internal static async Task<Tuple<long, byte[], string>> Fetch(string url, HttpContent post, int timeoutSeconds)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !url.Contains("://"))
                {
                    // a local file; on Android streamingAssetsPath is used as it is
                    return Tuple.Create(200L, await File.ReadAllBytesAsync(url.Contains("://") ? new Uri(url).LocalPath : url), (string)null);
                }
                using (var cts = new CancellationTokenSource())
                {
                    if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                    var msg = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = post };
                    using (var resp = await s_Http.SendAsync(msg, cts.Token))
                    {
                        return Tuple.Create((long)resp.StatusCode, await resp.Content.ReadAsByteArrayAsync(), (string)null);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                return Tuple.Create(0L, (byte[])null, "Request timeout");
            }
            catch (Exception e)
            {
                return Tuple.Create(0L, (byte[])null, e.InnerException != null ? e.InnerException.Message : e.Message);
            }
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<Tuple<long, byte[], string>> m_Task;

        public WWW(string url)
        {
            this.url = url;
            m_Task = WebClient.Fetch(url, null, 0);
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        /// <summary>
        /// Progress jumps from 0 to 1 on completion, unlike Unity, which reports intermediate
        /// download progress.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error
        {
            get
            {
                if (!isDone) return null;
                var r = m_Task.Result;
                if (r.Item3 != null) return r.Item3;
                return r.Item1 >= 400 ? r.Item1 + " " + ((System.Net.HttpStatusCode)r.Item1) : null;
            }
        }
        public byte[] bytes { get { return isDone ? m_Task.Result.Item2 : null; } }
        public string text { get { var b = bytes; return b == null ? "" : Encoding.UTF8.GetString(b); } }
        /// <summary>
        /// Dispose does nothing here, unlike Unity, where it releases the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        internal HttpContent ToContent() { return new FormUrlEncodedContent(m_Fields); }
    }

    public sealed class Ping
    {
        readonly Task<System.Net.NetworkInformation.PingReply> m_Task;

        public Ping(string address)
        {
            ip = address;
            m_Task = Task.Run(async () =>
            {
                using (var p = new System.Net.NetworkInformation.Ping()) return await p.SendPingAsync(address, 5000);
            });
        }

        public bool isDone { get { return m_Task.IsCompleted; } }
        public string ip { get; private set; }
        public int time
        {
            get
            {
                if (!isDone || m_Task.IsFaulted || m_Task.Result.Status != System.Net.NetworkInformation.IPStatus.Success) return -1;
                return (int)m_Task.Result.RoundtripTime;
            }
        }
        /// <summary>
        /// Does nothing here, unlike Unity, which frees the native ping.
        /// </summary>
        public void DestroyPing() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        string m_Url;
        HttpContent m_Post;
        Task<Tuple<long, byte[], string>> m_Task;

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest { m_Url = uri }; }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest { m_Url = uri, m_Post = formData != null ? formData.ToContent() : new StringContent("") };
        }

        public string url { get { return m_Url; } }
        public int timeout { get; set; }
        public AsyncOperation Send()
        {
            m_Task = WebClient.Fetch(m_Url, m_Post, timeout);
            return new AsyncOperation { m_IsDone = () => isDone };
        }

        public bool isDone { get { return m_Task != null && m_Task.IsCompleted; } }
        public bool isError { get { return isDone && m_Task.Result.Item3 != null; } }
        public string error { get { return isDone ? m_Task.Result.Item3 : null; } }
        public long responseCode { get { return isDone ? m_Task.Result.Item1 : 0; } }
        public DownloadHandler downloadHandler { get { return new DownloadHandler { m_Data = isDone ? m_Task.Result.Item2 : null }; } }
        /// <summary>
        /// Dispose is empty here, unlike Unity, which aborts and frees the request.
        /// </summary>
        public void Dispose() { }
    }
}
