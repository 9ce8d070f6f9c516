// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): the request is carried out by System.Net.Http's
// HttpClient; the operation completes through the player loop, in the first frame after the response arrived.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        sealed class Outcome
        {
            public int status;
            public string reason;
            public Dictionary<string, string> headers;
            public byte[] body;
            public Encoding encoding;
            public bool cancelled;
            public string failure;
        }

        static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        internal static readonly List<UnityWebRequest> s_inFlight = new List<UnityWebRequest>();

        static UnityWebRequest()
        {
            Engine.Resetting += () =>
            {
                UnityWebRequest[] live;
                lock (s_inFlight) { live = s_inFlight.ToArray(); s_inFlight.Clear(); }
                foreach (var r in live) r.m_cts?.Cancel();
            };
        }

        readonly Dictionary<string, string> m_requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_responseHeaders;
        UnityWebRequestAsyncOperation m_operation;
        Task<Outcome> m_task;
        CancellationTokenSource m_cts;
        bool m_aborted;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        /// <summary>Seconds before the request is given up; 0: no limit.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
            foreach (var h in formData.headers) request.SetRequestHeader(h.Key, h.Value);
            return request;
        }

        /// <summary>Form-urlencodes s (spaces as '+').</summary>
        public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            // A header set after SendWebRequest is stored but never sent, since the message is
            // already built; Unity throws InvalidOperationException once the request has been
            // sent.
            m_requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name) => m_requestHeaders.TryGetValue(name, out var v) ? v : null;

        public string GetResponseHeader(string name) =>
            m_responseHeaders != null && m_responseHeaders.TryGetValue(name, out var v) ? v : null;

        public Dictionary<string, string> GetResponseHeaders() =>
            m_responseHeaders == null ? null : new Dictionary<string, string>(m_responseHeaders, StringComparer.OrdinalIgnoreCase);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            m_operation = new UnityWebRequestAsyncOperation(this);

            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is FormatException || e is NotSupportedException)
            {
                var failed = new Outcome { failure = e is UriFormatException ? "Malformed URL" : e.Message };
                m_task = Task.FromResult(failed);
                Engine.NextFrame(Pump);
                return m_operation;
            }

            m_cts = new CancellationTokenSource();
            if (timeout > 0) m_cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            bool wantBody = !string.Equals(method, "HEAD", StringComparison.OrdinalIgnoreCase);
            var token = m_cts.Token;
            m_task = Task.Run(() => Fetch(message, wantBody, token));
            lock (s_inFlight) s_inFlight.Add(this);
            Engine.NextFrame(Pump);
            return m_operation;
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? "GET" : method), new Uri(url, UriKind.Absolute));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                string type = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                message.Content.Headers.TryAddWithoutValidation("Content-Type", type);
            }
            foreach (var h in m_requestHeaders)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) continue;
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return message;
        }

        static async Task<Outcome> Fetch(HttpRequestMessage message, bool wantBody, CancellationToken token)
        {
            try
            {
                using (message)
                using (var response = await s_client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    var outcome = new Outcome
                    {
                        status = (int)response.StatusCode,
                        reason = response.ReasonPhrase ?? response.StatusCode.ToString(),
                        headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase),
                    };
                    AddHeaders(outcome.headers, response.Headers);
                    AddHeaders(outcome.headers, response.Content.Headers);
                    outcome.body = wantBody ? await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false) : new byte[0];
                    outcome.encoding = EncodingOf(response.Content.Headers.ContentType);
                    return outcome;
                }
            }
            catch (OperationCanceledException)
            {
                return new Outcome { cancelled = true };
            }
            catch (HttpRequestException e)
            {
                return new Outcome { failure = Describe(e) };
            }
            catch (Exception e)
            {
                return new Outcome { failure = e.Message };
            }
        }

        static void AddHeaders(Dictionary<string, string> into, HttpHeaders headers)
        {
            foreach (var h in headers) into[h.Key] = string.Join(", ", h.Value);
        }

        static Encoding EncodingOf(MediaTypeHeaderValue type)
        {
            try
            {
                if (type != null && !string.IsNullOrEmpty(type.CharSet)) return Encoding.GetEncoding(type.CharSet.Trim('"'));
            }
            catch (ArgumentException) { }
            return Encoding.UTF8;
        }

        static string Describe(HttpRequestException e)
        {
            for (Exception inner = e; inner != null; inner = inner.InnerException)
                if (inner is SocketException se)
                    return se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain
                        ? "Cannot resolve destination host"
                        : "Cannot connect to destination host";
            return e.Message;
        }

        /// <summary>Runs once per frame (Engine.NextFrame) until the response is in, then completes the operation.</summary>
        void Pump()
        {
            if (isDone) return;
            if (!m_task.IsCompleted) { Engine.NextFrame(Pump); return; }
            lock (s_inFlight) s_inFlight.Remove(this);
            Apply(m_task.Result);
            isDone = true;
            m_operation.Complete();
        }

        void Apply(Outcome o)
        {
            if (o.cancelled)
            {
                result = Result.ConnectionError;
                error = m_aborted ? "Request aborted" : "Request timeout";
                return;
            }
            if (o.failure != null)
            {
                result = Result.ConnectionError;
                error = o.failure;
                return;
            }
            responseCode = o.status;
            m_responseHeaders = o.headers;
            downloadedBytes = (ulong)o.body.Length;
            downloadHandler?.Receive(o.body, o.encoding);
            if (o.status >= 400)
            {
                result = Result.ProtocolError;
                error = "HTTP/1.1 " + o.status + " " + o.reason;
            }
            else result = Result.Success;
        }

        /// <summary>Stops a request in flight; it ends with the error "Request aborted" in the next frame.</summary>
        public void Abort()
        {
            if (isDone || m_cts == null) return;
            m_aborted = true;
            m_cts.Cancel();
        }

        public void Dispose()
        {
            Abort();
            lock (s_inFlight) s_inFlight.Remove(this);
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }

        internal Task PendingTask => m_task;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    /// <summary>
    /// Not Unity API: for the host program and tests. Frames run faster than real time, so a job that waits on an HTTP
    /// answer can first wait here (real time) until every request sent so far has its response; the requests then
    /// complete in the next Engine.Frame.
    /// </summary>
    public static class WebRequestStandIn
    {
        public static int InFlight { get { lock (UnityWebRequest.s_inFlight) return UnityWebRequest.s_inFlight.Count; } }

        /// <summary>Blocks until the requests in flight have their responses (or failed); false if maxSeconds passed first.</summary>
        public static bool WaitForResponses(float maxSeconds)
        {
            Task[] pending;
            lock (UnityWebRequest.s_inFlight)
            {
                pending = new Task[UnityWebRequest.s_inFlight.Count];
                for (int i = 0; i < pending.Length; i++) pending[i] = UnityWebRequest.s_inFlight[i].PendingTask;
            }
            return pending.Length == 0 || Task.WaitAll(pending, TimeSpan.FromSeconds(maxSeconds));
        }
    }
}
