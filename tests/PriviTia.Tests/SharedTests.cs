/*
 * Tests the shared Settings, resource collections, models and HtmlFactory's video thumbnails. Each
 * test instance points Preferences.FilePath at a new temporary XML file and restores the saved
 * path in Dispose, so stored logins and quality never leak between tests. The assembly-wide
 * CollectionBehavior turns off parallel runs. As a result, no two tests swap that process-wide
 * path or use the station at the same moment.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using PriviTia.Controls;
using PriviTia.Models;
using System;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PriviTia.Tests
{
    /// <summary>
    /// The shared app's rules, each on preferences of its own (the phone's are put back after).
    /// </summary>
    public class SharedTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so this saves the real path, not
        /// the temporary one.
        /// </summary>
        readonly string preferences = Preferences.FilePath;

        public SharedTests() => Preferences.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose() => Preferences.FilePath = preferences;

        [Fact]
        public void BasicAuthorizationHeaderComesFromTheStoredLogin()
        {
            // With no username stored, no header is produced.
            Assert.Null(Settings.GetBasicAuthorizationHeader());

            Settings.Username = "a";
            // A password written straight to preferences is used by the header.
            Preferences.Set(nameof(Settings.Password), "c");
            Assert.Equal("Authorization: Basic YTpj", Settings.GetBasicAuthorizationHeader());
            Settings.Password = "b";
            Assert.Equal("Authorization: Basic YTpi", Settings.GetBasicAuthorizationHeader());
            // Once a password goes through the setter, no plain Password preference remains, yet
            // the header uses the new value.
            Assert.Null(Preferences.Get(nameof(Settings.Password), null));

            Settings.Password = string.Empty;
            // An empty password still gives a header; only a missing username gives null.
            Assert.Equal("Authorization: Basic YTo=", Settings.GetBasicAuthorizationHeader());
        }

        [Fact]
        public void ResourcesHoldTheStreamsServicesMenuAndAds()
        {
            Assert.Equal(RadioStreamQuality.Standard, Settings.Quality);
            // The default Standard quality resolves to the 128 stream.
            Assert.Equal("http://localhost:5080/stream/128", Settings.Source.Url.ToString());
            Assert.Single(RadioStreamCollection.Sources.Values, s => s.IsPremium);

            foreach (var service in new[] { "NowPlayingService", "RecentTracksService", "HardNewsService", "TourDatesService", "PodcastsService" })
                Assert.Equal("localhost", ServicesCollection.Uri[service].Host);

            Assert.Equal(new[] { "Website", "Facebook" }, MenuCollection.Captions);
            Assert.NotNull(MenuCollection.Url["Website"]);
            // An unknown caption gives null rather than throwing.
            Assert.Null(MenuCollection.Url["Unknown"]);

            Assert.StartsWith("ca-app-pub-", Settings.GetAdMobId());
            Assert.Contains("~", Settings.GetAdMobAppId());
        }

        [Fact]
        public void ModelsReadTheFeedsFields()
        {
            // Worked case: "&amp;" decodes to "&", and the keywords are split on commas and
            // trimmed. The invalid image string gives a null Image, and the date parses. "never"
            // gives a null Publication.
            var podcast = new Podcast("Rock &amp; Roll", "sub", "desc", "01:02:03", "not a uri", "http://localhost:5080/a.wav", "rock, metal ,jazz", "Mon, 02 Mar 2026 10:00:00 GMT");
            Assert.Equal("Rock & Roll", podcast.Title);
            Assert.Equal(new[] { "rock", "metal", "jazz" }, podcast.Keywords);
            Assert.Null(podcast.Image);
            Assert.NotNull(podcast.Publication);
            Assert.Null(new Podcast(null, null, null, null, null, null, null, "never").Publication);

            var news = new News("Title", "Description", "relative/page", "<p>Body</p>");
            // A relative link gives a null Link, and the body HTML is wrapped inside a body
            // element.
            Assert.Null(news.Link);
            Assert.Contains("<body><p>Body</p></body>", news.Content);

            var track = new Track(" 10:05 ", " Artist - Song ");
            Assert.Equal(("10:05", "Artist - Song"), (track.Time, track.Title));

            var tour = new Tour("Summary", "http://localhost:5080/tour", "<b>Details</b>");
            Assert.Equal(("Summary", "<b>Details</b>", "http://localhost:5080/tour"), (tour.Title, tour.Details, tour.Link.ToString()));
        }

        [Fact]
        public async System.Threading.Tasks.Task VideoFramesBecomeThumbnails()
        {
            using var context = BrowsingContext.New(Configuration.Default);
            using var document = await context.OpenAsync(r => r.Content(
                "<iframe src=\"https://www.youtube.com/embed/abc-12\"></iframe><iframe src=\"https://video.example/v/1\"></iframe>"));
            // The frames are copied to a list first, so the loop walks a fixed set while each
            // frame is replaced.
            foreach (var frame in document.QuerySelectorAll<IHtmlInlineFrameElement>("iframe").ToList())
                await HtmlFactory.ConfigureVideosThumbnailsAsync(document, frame);

            Assert.Empty(document.QuerySelectorAll("iframe"));
            // A YouTube embed id becomes its hqdefault thumbnail. Any other frame becomes a link
            // to its source that wraps an inline base64 PNG.
            Assert.Contains("https://img.youtube.com/vi/abc-12/hqdefault.jpg", document.Body.InnerHtml);
            Assert.Contains("<a href=\"https://video.example/v/1\"><img src=\"data:image/png;base64,", document.Body.InnerHtml);
        }
    }
}
