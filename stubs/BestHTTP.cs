// Replacement for BestHTTP (not served): real HTTP through System.Net.Http with BestHTTP's request surface
// as this project calls it. Requests run on a worker; callbacks and progress run on the main thread from
// the frame loop, as BestHTTP's update delegator does in Unity. BestHTTP.WebSocket holds delegate shapes only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options }
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public class HTTPProxy
    {
        public HTTPProxy(Uri address) { Address = address; }
        public Uri Address { get; }
    }

    public static class HTTPManager
    {
        public static HTTPProxy Proxy { get; set; }
    }

    /// <summary>Runs queued request callbacks on the main thread each frame.</summary>
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        static HTTPUpdateDelegator instance;
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();

        internal static void Post(Action action)
        {
            queue.Enqueue(action);
        }

        internal static void Create()
        {
            if (instance != null) return;
            var go = new GameObject("HTTP Update Delegator");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<HTTPUpdateDelegator>();
        }

        void Update()
        {
            while (queue.TryDequeue(out var action)) action();
        }
    }

    public class HTTPRequest
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] content, string fileName)> binaries = new List<(string, byte[], string)>();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        bool aborted;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            IsKeepAlive = isKeepAlive;
            DisableCache = disableCache;
            Callback = callback;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        public bool IsKeepAlive { get; }
        /// <summary>
        /// Only stored: this stub keeps no response cache, while BestHTTP's request uses
        /// DisableCache to bypass its cache.
        /// </summary>
        public bool DisableCache { get; }
        public OnRequestFinishedDelegate Callback { get; }
        public OnDownloadProgressDelegate OnProgress;
        public bool UseStreaming;
        public int StreamFragmentSize = 4 * 1024;
        public TimeSpan Timeout = TimeSpan.FromSeconds(60);
        public byte[] RawData;
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddBinaryData(string fieldName, byte[] content, string fileName) => binaries.Add((fieldName, content, fileName));
        public void SetHeader(string name, string value) => headers[name] = value;
        public void SetRangeHeader(int firstBytePos) => headers["Range"] = "bytes=" + firstBytePos + "-";

        public HTTPRequest Send()
        {
            HTTPUpdateDelegator.Create();
            State = HTTPRequestStates.Queued;
            // Each Send starts its own background thread and a fresh HttpClient here, where
            // BestHTTP queues the request through HTTPManager and reuses pooled connections.
            new Thread(Process) { IsBackground = true }.Start();
            return this;
        }

        public void Abort()
        {
            aborted = true;
            cancel.Cancel();
        }

        HttpContent BuildContent()
        {
            if (RawData != null) return new ByteArrayContent(RawData);
            if (binaries.Count > 0)
            {
                var form = new MultipartFormDataContent();
                foreach (var f in fields) form.Add(new StringContent(f.Value), f.Key);
                foreach (var b in binaries) form.Add(new ByteArrayContent(b.content), b.field, b.fileName);
                return form;
            }
            return fields.Count > 0 ? new FormUrlEncodedContent(fields) : null;
        }

        void Process()
        {
            State = HTTPRequestStates.Processing;
            var proxy = HTTPManager.Proxy;
            var handler = new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(20), UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy.Address) };
            var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri) { Content = BuildContent() };
            message.Headers.ConnectionClose = !IsKeepAlive;
            foreach (var h in headers)
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                {
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            cancel.CancelAfter(Timeout);
            try
            {
                using var client = new HttpClient(handler);
                using var result = client.Send(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                var response = new HTTPResponse((int)result.StatusCode,
                    result.Headers.Concat(result.Content.Headers).ToDictionary(h => h.Key, h => h.Value.ToList(), StringComparer.OrdinalIgnoreCase));
                long length = result.Content.Headers.ContentLength ?? 0;
                using var body = result.Content.ReadAsStream(cancel.Token);
                // Abort and Timeout also stop a body that is still arriving.
                using var stop = cancel.Token.Register(result.Dispose);
                if (UseStreaming && response.IsSuccess)
                    ReadStreamed(body, response, length);
                else
                {
                    var data = new MemoryStream();
                    body.CopyTo(data);
                    response.Data = data.ToArray();
                    Report(data.Length, length);
                }
                Finish(HTTPRequestStates.Finished, response, null);
            }
            catch (Exception e)
            {
                Finish(aborted ? HTTPRequestStates.Aborted : e.InnerException is TimeoutException ? HTTPRequestStates.ConnectionTimedOut : cancel.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error, null, e);
            }
        }

        // Reads the body in fragments of StreamFragmentSize; each full fragment is handed to the callback,
        // and the last call has IsStreamingFinished set.
        void ReadStreamed(Stream body, HTTPResponse response, long length)
        {
            var fragment = new byte[StreamFragmentSize];
            int filled = 0, read;
            long downloaded = 0;
            while ((read = body.Read(fragment, filled, fragment.Length - filled)) > 0)
            {
                filled += read;
                downloaded += read;
                if (filled < fragment.Length) continue;
                response.AddFragment(fragment, filled);
                filled = 0;
                Report(downloaded, length);
                HTTPUpdateDelegator.Post(() => Deliver(response, false));
            }
            if (filled > 0) response.AddFragment(fragment, filled);
            Report(downloaded, length);
        }

        void Report(long downloaded, long length)
        {
            if (OnProgress != null) HTTPUpdateDelegator.Post(() => OnProgress?.Invoke(this, downloaded, length));
        }

        void Finish(HTTPRequestStates state, HTTPResponse response, Exception e)
        {
            HTTPUpdateDelegator.Post(() =>
            {
                State = aborted ? HTTPRequestStates.Aborted : state;
                Exception = e;
                Deliver(State == HTTPRequestStates.Finished ? response : null, true);
            });
        }

        // After Abort, only the last call runs: state Aborted and no response.
        void Deliver(HTTPResponse response, bool finished)
        {
            if (aborted && !finished) return;
            if (response != null) response.IsStreamingFinished = finished;
            Callback?.Invoke(this, response);
        }
    }

    public class HTTPResponse
    {
        readonly Dictionary<string, List<string>> headers;
        readonly List<byte[]> fragments = new List<byte[]>();

        internal HTTPResponse(int statusCode, Dictionary<string, List<string>> headers)
        {
            StatusCode = statusCode;
            this.headers = headers;
        }

        public int StatusCode { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public byte[] Data { get; internal set; }
        public string DataAsText => Data == null ? "" : Encoding.UTF8.GetString(Data);
        public bool IsStreamingFinished { get; internal set; }

        public string GetFirstHeaderValue(string name) => headers.TryGetValue(name, out var values) ? values.FirstOrDefault() : null;

        internal void AddFragment(byte[] buffer, int count)
        {
            lock (fragments) fragments.Add(buffer.Take(count).ToArray());
        }

        /// <summary>Hands over the fragments received since the last call.</summary>
        public List<byte[]> GetStreamedFragments()
        {
            lock (fragments)
            {
                var result = fragments.ToList();
                fragments.Clear();
                return result;
            }
        }
    }
}

namespace BestHTTP.WebSocket
{
    /// <summary>
    /// An empty class here, without BestHTTP's Open, Send and Close or its OnOpen and OnMessage
    /// events; only the delegate shapes below match.
    /// </summary>
    public class WebSocket { }
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, Exception ex);
    public delegate void OnWebSocketErrorDescriptionDelegate(WebSocket webSocket, string reason);
}
