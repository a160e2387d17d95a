// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP with HttpClient on a task, whose data and end the engine hands over in its frames; only to 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        /// <summary>The fixed hosts the code names, each sent to a port of 127.0.0.1 instead: HostPorts["licences.example"] = 5000.</summary>
        public static readonly Dictionary<string, int> HostPorts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> s_InFlight = new List<UnityWebRequest>();

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly ConcurrentQueue<byte[]> m_Chunks = new ConcurrentQueue<byte[]>();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        Dictionary<string, string> m_ResponseHeaders;
        UnityWebRequestAsyncOperation m_Operation;
        Task m_Task;

        // Written by the task; read in the frame once m_Answered (headers) or the task's end says so.
        volatile bool m_Answered;
        HttpResponseMessage m_Response;
        string m_Error;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => !isNetworkError && responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        /// <summary>
        /// The value is only ever 0 or 1. It becomes 1 once the response headers have been handed
        /// over or the request is done, whereas Unity reports the fraction of the body sent so far.
        /// </summary>
        public float uploadProgress => isDone || m_ResponseHeaders != null ? 1f : 0f;

        public float downloadProgress
        {
            get
            {
                long? length = m_ResponseHeaders == null ? null : m_Response?.Content.Headers.ContentLength;
                return isDone ? 1f : length > 0 ? (float)downloadedBytes / length.Value : 0f;
            }
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, "DELETE");

        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, "PUT") { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));

        // As the engine does, the string is escaped and sent as a form.
        public static UnityWebRequest Post(string uri, string postData)
            => Post(uri, string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(EscapeURL(postData)), WWWForm.UrlEncoded);

        public static UnityWebRequest Post(string uri, WWWForm formData) => Post(uri, formData.data, formData.headers["Content-Type"]);

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => Post(uri, WWWForm.Encode(formFields), WWWForm.UrlEncoded);

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
            => Post(uri, multipartFormSections, Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N")));

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            string b = Encoding.ASCII.GetString(boundary);
            var body = new MemoryStream();
            foreach (IMultipartFormSection section in multipartFormSections)
            {
                // Each part carries only a Content-Disposition line with its name. Unity's
                // multipart sections can also give a file name and a per-part Content-Type, which
                // this stub's interface has no members for.
                body.Write(Encoding.UTF8.GetBytes("--" + b + "\r\nContent-Disposition: form-data; name=\"" + section.sectionName + "\"\r\n\r\n"));
                body.Write(section.sectionData ?? new byte[0]);
                body.Write(Encoding.ASCII.GetBytes("\r\n"));
            }
            body.Write(Encoding.ASCII.GetBytes("--" + b + "--\r\n"));
            return Post(uri, body.ToArray(), "multipart/form-data; boundary=" + b);
        }

        static UnityWebRequest Post(string uri, byte[] body, string contentType)
            => new UnityWebRequest(uri, "POST")
            {
                uploadHandler = new UploadHandlerRaw(body) { contentType = contentType },
                downloadHandler = new DownloadHandlerBuffer()
            };

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);

        public void SetRequestHeader(string name, string value) => m_RequestHeaders[name] = value;

        public string GetResponseHeader(string name) => m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out string value) ? value : null;

        public Dictionary<string, string> GetResponseHeaders() => m_ResponseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Uri target = Loopback(url);
            m_Task = target == null ? Task.CompletedTask : Task.Run(() => Send(target, m_Cancel.Token));
            if (target == null)
                m_Error = "Cannot resolve destination host";
            s_InFlight.Add(this);
            return m_Operation;
        }

        // Only 127.0.0.1 is reached: a mapped host goes to its loopback port, any other host is not resolved.
        static Uri Loopback(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                return null;
            if (uri.Host == "127.0.0.1")
                return uri;
            return HostPorts.TryGetValue(uri.Host, out int port) ? new UriBuilder(uri) { Scheme = "http", Host = "127.0.0.1", Port = port }.Uri : null;
        }

        async Task Send(Uri target, CancellationToken token)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), target);
                if (uploadHandler?.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (KeyValuePair<string, string> header in m_RequestHeaders)
                {
                    if (message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        continue;
                    message.Content ??= new ByteArrayContent(new byte[0]);
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                m_Response = await s_Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token);
                m_Answered = true;
                if (downloadHandler != null)
                {
                    using Stream body = await m_Response.Content.ReadAsStreamAsync(token);
                    var buffer = new byte[downloadHandler.ChunkSize];
                    int read;
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                        m_Chunks.Enqueue(buffer.AsSpan(0, read).ToArray());
                }
            }
            catch (OperationCanceledException)
            {
                m_Error = "Request aborted";
            }
            catch (Exception)
            {
                m_Error = m_Answered ? "Data Processing Error, see Download Handler error" : "Cannot connect to destination host";
            }
        }

        /// <summary>Called by the engine each frame: hands over what the requests in flight received; a request that ended is done.
        /// While requests are in flight, the frame takes its real 1/60 s, as the player's would.</summary>
        internal static void Poll()
        {
            if (s_InFlight.Count == 0)
                return;
            Task.WhenAll(s_InFlight.Select(r => r.m_Task)).Wait(TimeSpan.FromSeconds(Time.FrameStep));
            foreach (UnityWebRequest request in s_InFlight.ToArray())
                request.Deliver();
        }

        void Deliver()
        {
            bool ended = m_Task.IsCompleted;
            if (m_Answered && m_ResponseHeaders == null)
            {
                responseCode = (long)m_Response.StatusCode;
                m_ResponseHeaders = m_Response.Headers.Concat(m_Response.Content.Headers)
                    .ToDictionary(h => h.Key, h => string.Join(", ", h.Value), StringComparer.OrdinalIgnoreCase);
                if (m_Response.Content.Headers.ContentLength is long length)
                    downloadHandler?.ContentLength(length);
            }
            while (m_Chunks.TryDequeue(out byte[] chunk))
            {
                downloadedBytes += (ulong)chunk.Length;
                if (downloadHandler != null && !downloadHandler.Receive(chunk))
                {
                    m_Cancel.Cancel();
                    isNetworkError = true;
                    Finish("Data Processing Error, see Download Handler error");
                    return;
                }
            }
            if (!ended)
                return;
            if (m_Error == null && responseCode >= 400)
                m_Error = "HTTP/1.1 " + responseCode + " " + m_Response.ReasonPhrase;
            else if (m_Error != null)
                isNetworkError = true;
            downloadHandler?.Complete();
            Finish(m_Error);
        }

        void Finish(string error)
        {
            this.error = error;
            isDone = true;
            s_InFlight.Remove(this);
            m_Response?.Dispose();
            m_Operation.Complete();
        }

        // An aborted request is done at once, with a system error.
        public void Abort()
        {
            if (m_Operation == null || isDone)
                return;
            m_Cancel.Cancel();
            isNetworkError = true;
            Finish("Request aborted");
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }
}
