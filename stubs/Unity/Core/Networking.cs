// Stands in for UnityWebRequest, WWWForm and download handlers: real HTTP through HttpClient. When GAME_SERVER_URL
// is set, every request goes to that base URL with the request's own path and query, whatever host the code names.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        public byte[] data => Encoding.UTF8.GetBytes(Encode(_fields));

        internal static string Encode(List<KeyValuePair<string, string>> fields)
        {
            var sb = new StringBuilder();
            foreach (var f in fields)
            {
                if (sb.Length > 0) { sb.Append('&'); }
                sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
            }
            return sb.ToString();
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] _data;
        public byte[] data => _data;
        public string text => Encoding.UTF8.GetString(_data ?? Array.Empty<byte>());
        /// <summary>
        /// Does nothing in this stub; Unity's Dispose frees the handler's native memory.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        readonly string _url;
        string _method = "GET";
        byte[] _body;
        string _contentType;
        UnityWebRequestAsyncOperation _op;
        long _code;

        public UnityWebRequest(string url) { _url = url; }

        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => _code >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri)
            {
                _method = "POST",
                downloadHandler = new DownloadHandlerBuffer(),
                _body = formData.data,
                _contentType = "application/x-www-form-urlencoded"
            };
        }

        // As Unity's old Post(string, string): the string goes URL-escaped, as a form body.
        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri)
            {
                _method = "POST",
                downloadHandler = new DownloadHandlerBuffer(),
                _body = Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData ?? "")),
                _contentType = "application/x-www-form-urlencoded"
            };
        }

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_op is not null) { throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered"); }
            _op = new UnityWebRequestAsyncOperation();
            Interlocked.Increment(ref EngineHost.s_requests);
            Task.Run(Send);
            return _op;
        }

        // The URL actually asked: the setting's base URL with this URL's path and query, when the setting is there.
        internal static string Target(string url)
        {
            var server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server)) { return url; }
            var path = Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.PathAndQuery : "/" + url.TrimStart('/');
            return server.TrimEnd('/') + path;
        }

        async Task Send()
        {
            long code = 0;
            byte[] data = null;
            string err = null;
            try
            {
                using var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan);
                using var req = new HttpRequestMessage(new HttpMethod(_method), Target(_url));
                if (_body is not null)
                {
                    req.Content = new ByteArrayContent(_body);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", _contentType);
                }
                foreach (var h in _headers)
                {
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        req.Content ??= new ByteArrayContent(Array.Empty<byte>());
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using var resp = await s_http.SendAsync(req, cts.Token);
                code = (long)resp.StatusCode;
                data = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                if (code >= 400) { err = $"HTTP/1.1 {code} {resp.ReasonPhrase}"; }
            }
            catch (OperationCanceledException)
            {
                err = "Request timeout";
            }
            catch (Exception e)
            {
                err = "Cannot connect to destination host (" + e.Message + ")";
            }
            EngineHost.Post(() =>
            {
                _code = code;
                error = err;
                isNetworkError = code == 0;
                if (downloadHandler is not null) { downloadHandler._data = data; }
                _op.isDone = true;
                Interlocked.Decrement(ref EngineHost.s_requests);
            });
        }

        public void Dispose() => downloadHandler?.Dispose();
    }
}
