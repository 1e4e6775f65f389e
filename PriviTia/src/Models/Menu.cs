/*
 * Builds a fixed list of captioned links from the Menu resource XML, one Menu per Item element,
 * and shares it through the static MenuCollection.Url instance, which lists the captions and looks
 * up a link by caption.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace PriviTia.Models
{
    public struct Menu
    {
        public string Caption { get; }
        public Uri Url { get; }
        internal Menu(string caption, string url)
        {
            Caption = caption;
            // A missing or relative url leaves Url null.
            Url = Uri.TryCreate(url, UriKind.Absolute, out var result) 
                ? result 
                : null;
        }
    }

    class MenuCollection : ReadOnlyCollection<Menu>
    {
        public static readonly MenuCollection Url = new MenuCollection();
        public static IEnumerable<string> Captions => Url.Select(s => s.Caption);
        /// <summary>
        /// An unknown caption matches nothing and yields a default Menu, so the result is null.
        /// </summary>
        public Uri this[string caption] => this.FirstOrDefault(i => i.Caption == caption).Url;

        public MenuCollection() : this(new List<Menu>())
        { }

        /// <summary>
        /// The base wraps this list, so items added after the base call still appear in the
        /// collection.
        /// </summary>
        MenuCollection(IList<Menu> list) : base(list)
        {
            foreach (var e in XDocument.Parse(Properties.Resources.Menu).Descendants("Item"))
            {
                var caption = e.Attribute("Caption")?.Value;
                var url = e.Attribute("Url")?.Value;
                list.Add(new Menu(caption, url));
            }
        }
    }
}
