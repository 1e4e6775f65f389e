/*
 * Holds one news entry for display, and a collection that raises change events as entries are
 * added or removed.
 */
using PriviTia.Controls;
using System;
using System.Collections.ObjectModel;

namespace PriviTia.Models
{
    public struct News
    {
        public string Title { get; }
        public string Description { get; }
        public Uri Link { get; }
        public string Content { get; }
        public News(string title, string description, string link, string content)
        {
            Title = title;
            Description = description;
            Content = HtmlFactory.Create(content);
            // Link is null when link is not an absolute URI.
            Link = Uri.TryCreate(link, UriKind.Absolute, out var result) 
                ? result 
                : null;
        }
    }
    public class NewsCollection : ObservableCollection<News>
    {
        public NewsCollection()
        { }
    }
}
