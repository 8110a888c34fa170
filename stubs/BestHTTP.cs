// Stand-in for the BestHTTP plug-in: HTTPRequest over System.Net.Http. A request is an IEnumerator (not done
// while in flight) and its finished callback is called on the main thread from a hidden driver object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get = 0, Head = 1, Post = 2, Put = 3, Delete = 4, Patch = 5 }

    public enum HTTPRequestStates { Initial = 0, Queued = 1, Processing = 2, Finished = 3, Error = 4, Aborted = 5, ConnectionTimedOut = 6, TimedOut = 7 }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }

    public sealed class HTTPRequest : IEnumerator
    {
        static readonly HttpClient s_Http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        WWWForm m_Form;
        volatile bool m_Done;

        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            State = HTTPRequestStates.Initial;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public byte[] RawData { get; set; }
        public bool IsKeepAlive { get; set; } = true;
        public bool DisableCache { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public void SetFields(WWWForm wwwForm) { m_Form = wwwForm; }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            HTTPRequestDriver.Add(this);
            Task.Run(Run);
            return this;
        }

        async Task Run()
        {
            try
            {
                // Timeout bounds the whole exchange, connecting included; this stub has no
                // separate connect timeout and never sets ConnectionTimedOut, which BestHTTP uses
                // when its own ConnectTimeout expires.
                m_Cancel.CancelAfter(Timeout);
                var msg = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
                if (RawData != null) msg.Content = new ByteArrayContent(RawData);
                else if (m_Form != null) msg.Content = m_Form.ToContent();
                if (!IsKeepAlive) msg.Headers.ConnectionClose = true;
                // BestHTTP's DisableCache only skips its local response cache; this stub instead
                // sends a Cache-Control no-cache request header.
                if (DisableCache) msg.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
                using (var resp = await s_Http.SendAsync(msg, m_Cancel.Token))
                {
                    Response = new HTTPResponse { StatusCode = (int)resp.StatusCode, Data = await resp.Content.ReadAsByteArrayAsync() };
                }
                State = HTTPRequestStates.Finished;
            }
            catch (OperationCanceledException)
            {
                State = HTTPRequestStates.TimedOut;
            }
            catch (Exception e)
            {
                Exception = e.InnerException ?? e;
                State = HTTPRequestStates.Error;
            }
            m_Done = true;
        }

        internal bool IsDone { get { return m_Done; } }

        public object Current { get { return null; } }
        public bool MoveNext() { return !m_Done; }
        public void Reset() { }
    }

    sealed class HTTPRequestDriver : MonoBehaviour
    {
        static HTTPRequestDriver s_Instance;
        static readonly List<HTTPRequest> s_Requests = new List<HTTPRequest>();

        internal static void Add(HTTPRequest request)
        {
            if (s_Instance == null)
            {
                s_Requests.Clear();
                s_Instance = new GameObject("[BestHTTP]").AddComponent<HTTPRequestDriver>();
            }
            s_Requests.Add(request);
        }

        void Update()
        {
            foreach (var r in s_Requests.ToArray())
            {
                if (!r.IsDone) continue;
                s_Requests.Remove(r);
                r.Callback?.Invoke(r, r.Response);
            }
        }
    }
}
