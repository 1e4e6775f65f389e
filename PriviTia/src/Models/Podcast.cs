/*
 * Turns raw podcast strings into typed, decoded fields for display, and groups podcasts in a
 * collection that raises change events as items are added or removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;

namespace PriviTia.Models
{
    public struct Podcast
    {
        public readonly string Title { get; }
        public readonly string Subtitle { get; }
        public readonly string Description { get; }
        public readonly string Duration { get; }
        public readonly Uri Image { get; }
        public readonly Uri Source { get; }
        public readonly IReadOnlyList<string> Keywords { get; }
        public readonly DateTime? Publication { get; }

        public Podcast(string title, string subtitle, string description, string duration, string image, string source, string keywords, string publication)
        {
            // Text fields are HTML-decoded, e.g. "&amp;" becomes "&".
            Title = WebUtility.HtmlDecode(title);
            Subtitle = WebUtility.HtmlDecode(subtitle);
            Description = WebUtility.HtmlDecode(description);
            Duration = WebUtility.HtmlDecode(duration);
            // Source and Image stay null unless given as absolute URIs.
            Source = Uri.TryCreate(source, UriKind.Absolute, out var uri) ? uri : null;
            Image = Uri.TryCreate(image, UriKind.Absolute, out var img) ? img : null;
            // A comma list is split and trimmed, so "rock, live " gives ["rock", "live"]; a null
            // string gives a null list rather than an empty one.
            Keywords = keywords != null ? keywords.Split(",").Select(s => s.Trim()).ToList() : null;
            // Assigned first because a struct constructor must set every field; it stays null when
            // the text cannot be parsed as a date in the current culture.
            Publication = null;

            if (DateTime.TryParse(publication, out var dateTime))
                Publication = dateTime;
        }
    }

    public class PodcastsCollection : ObservableCollection<Podcast>
    {
        public PodcastsCollection()
        { }
    }
}
