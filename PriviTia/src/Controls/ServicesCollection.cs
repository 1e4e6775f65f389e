using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace PriviTia.Controls
{
    /// <summary>
    /// The web services' addresses from Resources.Services, keyed by their service class name.
    /// </summary>
    class ServicesCollection : ReadOnlyDictionary<string, System.Uri>
    {
        public static readonly ServicesCollection Uri = new ServicesCollection();

        ServicesCollection() : base(XDocument.Parse(Properties.Resources.Services)
            .Descendants("Service")
            .ToDictionary(e => e.Attribute("Name").Value, e => new System.Uri(e.Attribute("Url").Value, System.UriKind.Absolute)))
        { }
    }
}
