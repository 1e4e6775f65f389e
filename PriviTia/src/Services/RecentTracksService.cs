/*
 * Scrapes a recently-played page into Track items. The fetched HTML is parsed with AngleSharp and
 * the last table on the page is taken. Each row after the first is raised through OnReceived as a
 * timestamp and an artist-title string. A page with no table raises nothing and still reports
 * success.
 */
using AngleSharp;
using AngleSharp.Dom;
using PriviTia.Controls;
using PriviTia.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PriviTia.Services
{
    /// <summary>
    /// Collects recently played tracks on the radio
    /// </summary>
    public class RecentTracksService : HttpClientService<Track>
    {
        #region Fields

        private static readonly Uri URL = ServicesCollection.Uri[nameof(RecentTracksService)];
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecentTracksService"/> class.
        /// </summary>
        public RecentTracksService() : base(URL)
        {
            NoCache = true;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Parses the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        protected override async Task<bool> ParseAsync(string source)
        {
            try
            {
                using var context = BrowsingContext.New(Configuration.Default);
                using var doc = await context.OpenAsync(
                    res => res.Content(source).Address(BaseUrl));

                // When a page has several tables, only the last one is read.
                var table = doc.QuerySelectorAll(@"table").LastOrDefault();
                if (table is null)
                {
                    return true;
                }

                // The first row is skipped as the table's header.
                var collection = table.QuerySelectorAll(@"tr").Skip(1);
                foreach (var item in collection)
                {
                    // Cells carrying a style attribute are ignored; of the rest, the first gives
                    // the timestamp and the last the artist and title. A row with one such cell
                    // uses it for both, and a row with none still raises a Track with two nulls.
                    var children = item.QuerySelectorAll(@"td").Where(td => td.GetAttribute(@"style") is null);
                    var timestamp = children.FirstOrDefault()?.TextContent;
                    var artistTitle = children.LastOrDefault()?.TextContent;
                    OnReceived(new Track(timestamp, artistTitle));
                }

                return true;
            }
            catch (Exception e)
            {
                OnFail(e);
                // Errors go to OnFail and are then rethrown.
                throw;
            }
        }

        #endregion Methods
    }
}
