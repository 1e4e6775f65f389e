using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace PriviTia.Controls
{
    /// <summary>
    /// Reads a web service over HTTP and hands the body to the parser, which reports the items.
    /// </summary>
    /// <typeparam name="T">The kind of item the service reports.</typeparam>
    public abstract class HttpClientService<T>
    {
        private static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private readonly Uri url;

        /// <summary>Raised for every item the parser reports.</summary>
        public event Action<T> Received;
        /// <summary>Raised once for a failed read, or by the parser for a failed parse.</summary>
        public event Action<Exception> Failed;
        /// <summary>Raised when the parser ends the chain of pages.</summary>
        public event Action Completed;

        /// <summary>Asks the server and any cache between for a fresh answer.</summary>
        public bool NoCache { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
        /// <summary>The address being read.</summary>
        public string BaseUrl { get; private set; }

        protected HttpClientService(Uri url)
        {
            this.url = url;
            BaseUrl = url?.ToString();
        }

        /// <summary>Starts again from the service's own address.</summary>
        public Task DownloadAsync() => DownloadAsync(url.ToString());

        public async Task DownloadAsync(string url)
        {
            string source;
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (NoCache)
                {
                    request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
                }

                using var cancellation = new CancellationTokenSource(Timeout);
                using var response = await client.SendAsync(request, cancellation.Token).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                source = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                OnFail(e);
                return;
            }

            BaseUrl = url;
            // The parser reports its own failures before rethrowing them.
            if (await ParseAsync(source).ConfigureAwait(false))
            {
                Completed?.Invoke();
            }
        }

        /// <summary>
        /// Parses a page and reports its items; true ends the chain of pages.
        /// </summary>
        protected abstract Task<bool> ParseAsync(string source);

        protected void OnReceived(T item) => Received?.Invoke(item);

        protected void OnFail(Exception e) => Failed?.Invoke(e);
    }
}
