using PriviTia.Controls;
using PriviTia.Models;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PriviTia.Services
{
    /// <summary>
    /// Provide access to the podcast web service
    /// </summary>
    /// <seealso cref="PriviTia.Controls.HttpClientService{PriviTia.Models.Podcast}" />
    public class PodcastsService : HttpClientService<Podcast>
    {
        #region Fields

        /// <summary>
        /// iTunes elements live in this XML namespace. Looking them up without it would return null
        /// for subtitle, duration, image and keywords.
        /// </summary>
        private static readonly XNamespace nsItunes = "http://www.itunes.com/dtds/podcast-1.0.dtd";
        private static readonly Uri URL = ServicesCollection.Uri[nameof(PodcastsService)];
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PodcastsService"/> class.
        /// </summary>
        public PodcastsService() : base(URL)
        {
            NoCache = false;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Parses the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        protected override Task<bool> ParseAsync(string source)
        {
            return Task.Run(() => Parse(source));
        }

        /// <summary>
        /// Parses the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>
        ///   <c>true</c> if [is parsed] [the specified source]; otherwise, <c>false</c>.
        /// </returns>
        private bool Parse(string source)
        {
            try
            {
                // An empty or blank feed counts as parsed, with nothing reported. XDocument.Parse
                // would throw on it.
                if (string.IsNullOrWhiteSpace(source))
                {
                    return true;
                }

                var xdoc = XDocument.Parse(source);
                // Descendants finds items at any depth, so it does not depend on the channel
                // layout. A missing child element gives null for that field instead of an error.
                var podcasts = xdoc.Descendants(@"item");
                foreach (var podcast in podcasts)
                {
                    var title = podcast.Element(@"title")?.Value;
                    var description = podcast.Element(@"description")?.Value;
                    var pubDateString = podcast.Element(@"pubDate")?.Value;
                    // The episode's media URL comes from the enclosure's url attribute, and its
                    // image from the itunes:image href attribute, not from an element's text.
                    var url = podcast.Element(@"enclosure")?.Attribute(@"url")?.Value;
                    var subtitle = podcast.Element(nsItunes + @"subtitle")?.Value;
                    var keywords = podcast.Element(nsItunes + @"keywords")?.Value;
                    var duration = podcast.Element(nsItunes + @"duration")?.Value;
                    var image = podcast.Element(nsItunes + @"image")?.Attribute(@"href")?.Value;
                    OnReceived(new Podcast(title, subtitle, description, duration, image, url, keywords, pubDateString));
                }

                return true;
            }
            catch (Exception e)
            {
                OnFail(e);
                throw;
            }
        }
        #endregion Methods
    }
}
