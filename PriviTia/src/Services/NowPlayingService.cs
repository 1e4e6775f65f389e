using PriviTia.Controls;
using PriviTia.Models;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Timers;

namespace PriviTia.Services
{
    /// <summary>
    /// Collects songs played across all stations 
    /// </summary>
    public sealed class NowPlayingService : HttpClientService<string>, IDisposable
    {
        #region Fields

        private const int UpdateCurrentSongInterval = 5000;

        /// <summary>
        /// Half the polling interval, 2500 ms for a 5000 ms interval, so a slow request times out
        /// before the next tick starts another one.
        /// </summary>
        private const int UpdateCurrentSongTimeout = UpdateCurrentSongInterval / 2;
        private static readonly Uri URL = ServicesCollection.Uri[nameof(NowPlayingService)];
        private readonly System.Timers.Timer timer;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NowPlayingService"/> class.
        /// </summary>
        public NowPlayingService() : base(URL)
        {
            // Caching is turned off so each poll fetches the current song instead of a stored
            // response.
            NoCache = true;
            Timeout = TimeSpan.FromMilliseconds(UpdateCurrentSongTimeout);
            timer = new System.Timers.Timer(UpdateCurrentSongInterval);
            timer.Elapsed += TimerElapsed;
            timer.Enabled = false;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Stop();
            timer.Dispose();
        }

        /// <summary>
        /// Starts the data collecting.
        /// </summary>
        public void Start()
        {
            // Guards against a second Start. Without it, the immediate download below would run
            // again on every call.
            if (timer.Enabled)
            {
                return;
            }

            timer.Enabled = true;
            timer.Start();
            // Fetches once right away, since the timer first fires only after a full interval. The
            // task is discarded, so errors are left to OnFail inside the service.
            _ = DownloadAsync();
        }

        /// <summary>
        /// Stops the data collecting.
        /// </summary>
        public void Stop()
        {
            timer.Enabled = false;
            timer.Stop();
        }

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
                // The feed text may contain HTML entities, so it is decoded before being passed on
                // as plain text.
                var decoded = WebUtility.HtmlDecode(source);
                OnReceived(decoded);

                return true;
            }
            catch (Exception e)
            {
                OnFail(e);
                throw;
            }
        }

        /// <summary>
        /// Fire-and-forget on every tick. If a download is still running, a new one can start
        /// alongside it, bounded only by the timeout.
        /// </summary>
        private void TimerElapsed(object sender, ElapsedEventArgs e) => _ = DownloadAsync();
        #endregion Methods
    }
}
