using PriviTia.Controls;
using PriviTia.Models;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace PriviTia.Services
{
    /// <summary>
    /// Provide access to the Tour Dates web service
    /// </summary>
    /// <seealso cref="PriviTia.Controls.HttpClientService{PriviTia.Models.Tour}" />
    public class TourDatesService : HttpClientService<Tour>
    {
        #region Fields

        private static readonly Uri URL = ServicesCollection.Uri[nameof(TourDatesService)];
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TourDatesService"/> class.
        /// </summary>
        public TourDatesService() : base(URL)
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
                // A blank feed returns true with no tours reported, which avoids an exception from
                // XDocument.Parse.
                if (string.IsNullOrWhiteSpace(source))
                {
                    return true;
                }

                var xdoc = XDocument.Parse(source);
                var tourDates = xdoc.Descendants(@"item");
                foreach (var tour in tourDates)
                {
                    // The item title is used as the tour summary. Any missing element gives null
                    // instead of skipping the item, so every item yields a Tour.
                    var summary = tour.Element(@"title")?.Value;
                    var link = tour.Element(@"link")?.Value;
                    var description = tour.Element(@"description")?.Value;
                    OnReceived(new Tour(summary, link, description));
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
