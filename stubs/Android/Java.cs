// Stand-in for Java's exceptions (Java.Lang) and its URL connection (Java.Net): a connection makes a
// real HTTP request with System.Net.Http, reads only the status code and holds the response until
// Disconnect.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Java.Lang
{
    public class Throwable : System.Exception, IDisposable
    {
        public Throwable(string message) : base(message) { }

        public virtual void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.Net
{
    /// <summary>The one HTTP client of the stand-in platform (connections, players).</summary>
    internal static class Http
    {
        public static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static HttpRequestMessage Request(string url, IEnumerable<KeyValuePair<string, string>> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            foreach (var header in headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return request;
        }
    }

    public class URL : Java.Lang.Object
    {
        readonly string spec;

        public URL(string spec) => this.spec = spec;

        public URLConnection OpenConnection() => new HttpURLConnection(spec);
    }

    public class URLConnection : Java.Lang.Object
    {
        protected readonly string Url;
        protected readonly Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        protected URLConnection(string url) => Url = url;

        public void SetRequestProperty(string key, string value) => Properties[key] = value;
    }

    public class HttpURLConnection : URLConnection
    {
        HttpResponseMessage response;

        internal HttpURLConnection(string url) : base(url) { }

        /// <summary>Makes the request (once) and gives its status code; the body is not read.</summary>
        public int ResponseCode
        {
            get
            {
                if (response is null)
                {
                    using var request = Http.Request(Url, Properties);
                    response = Http.Client.Send(request, HttpCompletionOption.ResponseHeadersRead);
                }
                return (int)response.StatusCode;
            }
        }

        public void Disconnect() => response?.Dispose();
    }
}
