/*
 * Models for the live radio: its playback states, the stream qualities read from Resources.Streams
 * into a lookup, and plain values for tracks and tours. RadioStreamCollection parses the XML in
 * its static initializer, so a missing attribute, a bad number or a relative Url throws when the
 * class is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PriviTia.Models
{
    /// <summary>
    /// Both players report this state; the view models show Loading as buffering or preparing.
    /// </summary>
    public enum RadioState : byte
    {
        Stopped,
        Playing,
        Loading
    }

    /// <summary>
    /// Stored as a byte in the settings; every value used must be a Quality in Resources.Streams.
    /// </summary>
    public enum RadioStreamQuality : byte
    {
        Low,
        Standard,
        Premium
    }

    public sealed class RadioStream
    {
        public RadioStreamQuality Quality { get; }
        public string Title { get; }
        public int Kbps { get; }
        public Uri Url { get; }
        /// <summary>The premium stream needs the subscriber's login.</summary>
        public bool IsPremium { get; }

        internal RadioStream(RadioStreamQuality quality, string title, int kbps, string url, bool isPremium)
        {
            Quality = quality;
            Title = title;
            Kbps = kbps;
            // The address must be absolute; a relative one throws UriFormatException.
            Url = new Uri(url, UriKind.Absolute);
            IsPremium = isPremium;
        }
    }

    /// <summary>
    /// Quality is parsed as a byte and cast to the enum; two Stream elements with the same Quality
    /// make ToDictionary throw.
    /// </summary>
    static class RadioStreamCollection
    {
        /// <summary>
        /// The streams in Resources.Streams, in their order, keyed by quality.
        /// </summary>
        public static readonly IReadOnlyDictionary<RadioStreamQuality, RadioStream> Sources =
            XDocument.Parse(Properties.Resources.Streams)
            .Descendants("Stream")
            .Select(e => new RadioStream(
                (RadioStreamQuality)byte.Parse(e.Attribute("Quality").Value),
                e.Attribute("Title").Value,
                int.Parse(e.Attribute("Kbps").Value),
                e.Attribute("Url").Value,
                (bool?)e.Attribute("Premium") ?? false))
            .ToDictionary(s => s.Quality);
    }

    public struct Track
    {
        public string Time { get; }
        public string Title { get; }

        public Track(string timestamp, string artistTitle)
        {
            // Both parts are trimmed, and a null argument stays null.
            Time = timestamp?.Trim();
            Title = artistTitle?.Trim();
        }
    }

    public struct Tour
    {
        public string Title { get; }
        public Uri Link { get; }
        public string Details { get; }

        public Tour(string summary, string link, string description)
        {
            Title = summary;
            Details = description;
            // A missing or relative link gives a null Link instead of throwing, unlike
            // RadioStream.Url.
            Link = Uri.TryCreate(link, UriKind.Absolute, out var result) ? result : null;
        }
    }
}
