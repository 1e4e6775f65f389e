/*
 * Tests the HttpClientService subclasses and the premium stream against the server that
 * StationFixture starts at localhost:5080. The Lazy makes Station.Start run once for the whole
 * process, however many fixtures are built. The "Station" collection shares that fixture with
 * DroidTests, and its tests run one after another. DownloadAsync attaches a Result to a service's
 * Received, Failed and Completed events before the download starts, then returns it. The tests
 * then check the items, the failures and how many times completion was raised.
 */
using Microsoft.AspNetCore.Builder;
using PriviTia.Controls;
using PriviTia.Server;
using PriviTia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace PriviTia.Tests
{
    /// <summary>
    /// The station stand-in on http://localhost:5080, started once for every test that uses it.
    /// </summary>
    public sealed class StationFixture
    {
        /// <summary>
        /// Lazy defers Station.Start until the first fixture asks for it and never starts a second
        /// server.
        /// </summary>
        private static readonly Lazy<WebApplication> server = new Lazy<WebApplication>(() => Station.Start());

        /// <summary>
        /// Reading Value is the only work here; it forces the start and discards the result.
        /// </summary>
        public StationFixture() => _ = server.Value;
    }

    /// <summary>
    /// xUnit builds one StationFixture for every class marked Collection("Station"), before that
    /// collection's first test.
    /// </summary>
    [CollectionDefinition("Station")]
    public class StationCollection : ICollectionFixture<StationFixture>
    {
    }

    [Collection("Station")]
    public class ServerTests
    {
        /// <summary>
        /// Completed is a count rather than a flag, so completion raised twice would show as 2.
        /// </summary>
        private sealed class Result<T>
        {
            public List<T> Items { get; } = new List<T>();
            public List<Exception> Failures { get; } = new List<Exception>();
            public int Completed { get; set; }
        }

        private static async Task<Result<T>> DownloadAsync<T>(HttpClientService<T> service, string url = null)
        {
            var result = new Result<T>();
            // The handlers are wired before the download, so items arrive in the list in the order
            // the service raises them.
            service.Received += result.Items.Add;
            service.Failed += result.Failures.Add;
            service.Completed += () => result.Completed++;
            // A null url means the service's own configured address; otherwise the given url is
            // fetched.
            await (url is null ? service.DownloadAsync() : service.DownloadAsync(url));
            return result;
        }

        [Fact]
        public async Task NowPlayingIsDecodedAndChanges()
        {
            using var service = new NowPlayingService();
            var first = await DownloadAsync(service);
            // A second, fresh service fetches again. The assertions need exactly two different
            // titles, each with a decoded ampersand.
            var second = await DownloadAsync(new NowPlayingService());

            Assert.Empty(first.Failures.Concat(second.Failures));
            var songs = first.Items.Concat(second.Items).ToList();
            Assert.Equal(2, songs.Count);
            Assert.All(songs, song => Assert.Contains(" & ", song));
            Assert.All(songs, song => Assert.DoesNotContain("&amp;", song));
            Assert.NotEqual(songs[0], songs[1]);
        }

        [Fact]
        public async Task RecentTracksComeFromTheLastTable()
        {
            var result = await DownloadAsync(new RecentTracksService());

            Assert.Empty(result.Failures);
            // Completion is raised exactly once, after all items.
            Assert.Equal(1, result.Completed);
            Assert.Equal(3, result.Items.Count);
            Assert.Equal("12:12", result.Items[0].Time);
            Assert.Equal("Iron Valley & The Sparks – Steel Horizon", result.Items[0].Title);
        }

        [Fact]
        public async Task HardNewsReadsBothPagesInOrder()
        {
            var result = await DownloadAsync(new HardNewsService());

            Assert.Empty(result.Failures);
            Assert.Equal(1, result.Completed);
            // Both pages are read, and their items keep page order.
            Assert.Equal(new[] { "http://localhost:5080/hardnews/1", "http://localhost:5080/hardnews/2" },
                result.Items.Select(news => news.Link.ToString()));
            var page = result.Items[0];
            Assert.Equal("HardNews: Iron Valley announce Steel Horizon", page.Title);
            Assert.Equal("The week's hard rock news from PriviTia radio.", page.Description);
            // Share buttons and page chrome are removed from the content. Label and value pairs
            // become coloured divs, and an empty value is kept as an empty div.
            Assert.DoesNotContain("st_sharethis_large", page.Content);
            Assert.DoesNotContain("HardNews Page", page.Content);
            Assert.Contains("<div style=\"color: #FFCC00\">Album</div><div>Steel Horizon</div>", page.Content);
            Assert.Contains("<div style=\"color: #FFCC00\">Tour</div><div>14 June, Prague</div>", page.Content);
            Assert.Contains("<div style=\"color: #FFCC00\">Support acts to follow</div><div></div>", page.Content);
            Assert.Contains("src=\"http://localhost:5080/images/steel-horizon.png\"", page.Content);
            Assert.Contains("<font color=\"#FFCC00\">Interview</font>", page.Content);
            Assert.Contains("<font color=\"#CCCCCC\">the band</font>", page.Content);
            // The source's inline colour is rewritten, and iframes are replaced by a thumbnail
            // image and a link.
            Assert.DoesNotContain("#F8DC9B", page.Content);
            Assert.DoesNotContain("<iframe", page.Content);
            Assert.Contains("https://img.youtube.com/vi/dQw4w9WgXcQ/hqdefault.jpg", page.Content);
            Assert.Contains("href=\"http://localhost:5080/articles/1\"", page.Content);
            Assert.Contains("<font color=\"#CCCCCC\">Nova Drift</font>", result.Items[1].Content);
        }

        [Fact]
        public async Task HardNewsFailureIsReportedOnce()
        {
            // Port 1 on loopback refuses the connection. That gives exactly one failure, no items,
            // and Completed is never raised.
            var result = await DownloadAsync(new HardNewsService(), "http://127.0.0.1:1/");

            Assert.Single(result.Failures);
            Assert.Empty(result.Items);
            Assert.Equal(0, result.Completed);
        }

        [Fact]
        public async Task TourDatesListThreeTours()
        {
            var result = await DownloadAsync(new TourDatesService());

            Assert.Empty(result.Failures);
            Assert.Equal(3, result.Items.Count);
            Assert.Equal("Iron Valley - 14 June, Prague", result.Items[0].Title);
            Assert.Equal("http://localhost:5080/articles/3", result.Items[0].Link.ToString());
            Assert.Contains("<b>19:00</b>", result.Items[0].Details);
        }

        [Fact]
        public async Task PodcastsCarryTheirMedia()
        {
            var result = await DownloadAsync(new PodcastsService());

            Assert.Empty(result.Failures);
            Assert.Equal(3, result.Items.Count);
            var podcast = result.Items[0];
            Assert.Equal("Morning Riffs #12", podcast.Title);
            Assert.Equal("00:01:30", podcast.Duration);
            Assert.Equal(new[] { "rock", "metal", "albums" }, podcast.Keywords);
            Assert.Equal("http://localhost:5080/images/morning-riffs.png", podcast.Image?.ToString());
            Assert.NotNull(podcast.Publication);

            using var client = new HttpClient();
            var media = await client.GetByteArrayAsync(podcast.Source);
            // A 44-byte WAV header plus 90 seconds of 8000 bytes each, matching the 00:01:30
            // duration.
            Assert.Equal(44 + 8000 * 90, media.Length);
        }

        [Fact]
        public async Task PremiumStreamIsOnlyForSubscribers()
        {
            // A random user name keeps this test independent of subscribers that other tests added
            // to the shared station.
            var user = Guid.NewGuid().ToString("N");
            Station.AddSubscriber(user, "secret");
            using var client = new HttpClient();

            async Task<HttpStatusCode> AskAsync(string login)
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost:5080/stream/premium");
                if (login != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(login)));
                // ResponseHeadersRead returns once the status is known, without buffering the
                // stream body.
                using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                return response.StatusCode;
            }

            Assert.Equal(HttpStatusCode.Unauthorized, await AskAsync(null));
            Assert.Equal(HttpStatusCode.Unauthorized, await AskAsync(user + ":wrong"));
            Assert.Equal(HttpStatusCode.OK, await AskAsync(user + ":secret"));
            // The station records the Authorization value as it was sent.
            Assert.Contains(Station.StreamRequests, r => r.Path == "/stream/premium" && r.Authorization?.StartsWith("Basic ") == true);
        }
    }
}
