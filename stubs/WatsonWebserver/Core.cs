// A small stand-in for the WatsonWebserver package (not served by any registry here), written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace WatsonWebserver.Core
{
    public enum HttpMethod { GET, HEAD, PUT, POST, DELETE, PATCH, CONNECT, OPTIONS, TRACE }

    public class HttpContextBase
    {
        internal HttpContextBase(HttpListenerContext context)
        {
            Request = new HttpRequestBase(context.Request);
            Response = new HttpResponseBase(context.Response);
        }

        public HttpRequestBase Request { get; }
        public HttpResponseBase Response { get; }

        public override string ToString() => Request.Method + " " + Request.Url;
    }

    /// <summary>The request URL; ToString gives the full URL.</summary>
    public class UrlDetails
    {
        internal UrlDetails(Uri url) { Full = url?.ToString(); RawWithoutQuery = url?.AbsolutePath; }
        public string Full { get; }
        public string RawWithoutQuery { get; }
        public override string ToString() => Full;
    }

    /// <summary>The query part; ToString gives the raw query string (without '?').</summary>
    public class QueryDetails
    {
        internal QueryDetails(string querystring) { Querystring = querystring ?? string.Empty; }
        public string Querystring { get; }
        public override string ToString() => Querystring;
    }

    public class HttpRequestBase
    {
        private readonly HttpListenerRequest _request;
        private readonly Dictionary<string, string> _query = new Dictionary<string, string>(StringComparer.Ordinal);
        private string _data;

        internal HttpRequestBase(HttpListenerRequest request)
        {
            _request = request;
            Method = Enum.TryParse(request.HttpMethod, true, out HttpMethod method) ? method : HttpMethod.GET;
            Url = new UrlDetails(request.Url);
            var raw = request.Url?.Query ?? string.Empty;
            if (raw.StartsWith("?")) raw = raw.Substring(1);
            Query = new QueryDetails(raw);
            foreach (var pair in raw.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                var value = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                if (!_query.ContainsKey(key)) _query[key] = value;
            }
        }

        public HttpMethod Method { get; }
        public UrlDetails Url { get; }
        public QueryDetails Query { get; }

        /// <summary>The request body as text (read once, then kept).</summary>
        public string DataAsString
        {
            get
            {
                if (_data == null)
                {
                    if (!_request.HasEntityBody) _data = string.Empty;
                    else
                        using (var reader = new StreamReader(_request.InputStream, _request.ContentEncoding ?? Encoding.UTF8))
                            _data = reader.ReadToEnd();
                }
                return _data;
            }
        }

        public bool QuerystringExists(string key) => key != null && _query.ContainsKey(key);

        /// <summary>The decoded value, null when the key is missing.</summary>
        public string RetrieveQueryValue(string key) => key != null && _query.TryGetValue(key, out var v) ? v : null;
    }

    public class HttpResponseBase
    {
        private readonly HttpListenerResponse _response;
        private readonly object _lock = new object();

        internal HttpResponseBase(HttpListenerResponse response) { _response = response; }

        public int StatusCode { get; set; } = 200;

        internal bool ResponseSent { get; private set; }

        /// <summary>Sends the text with StatusCode and closes the response; false if already sent or the send failed.</summary>
        public async Task<bool> Send(string data)
        {
            lock (_lock)
            {
                if (ResponseSent) return false;
                ResponseSent = true;
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(data ?? string.Empty);
                _response.StatusCode = StatusCode;
                _response.ContentType = "text/plain; charset=utf-8";
                _response.ContentLength64 = bytes.Length;
                await _response.OutputStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                _response.Close();
                return true;
            }
            catch (Exception)
            {
                try { _response.Abort(); } catch (Exception) { }
                return false;
            }
        }

        /// <summary>Closes a response no handler sent (empty body, current StatusCode).</summary>
        internal void CloseIfNotSent()
        {
            lock (_lock)
            {
                if (ResponseSent) return;
                ResponseSent = true;
            }
            try
            {
                _response.StatusCode = StatusCode;
                _response.ContentLength64 = 0;
                _response.Close();
            }
            catch (Exception) { try { _response.Abort(); } catch (Exception) { } }
        }
    }
}
