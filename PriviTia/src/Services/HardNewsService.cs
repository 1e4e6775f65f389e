/*
 * Turns a paged announcements site into News items. ParseAsync loads the fetched HTML into an
 * AngleSharp document addressed at BaseUrl and then edits the first blockquote in place. On the
 * start page the image paragraphs are rebuilt, font colors are remapped, video iframes are handed
 * to HtmlFactory, and the share-button and next-page paragraphs are cut out. Only after all these
 * edits is the text read and raised through OnReceived. When a next-page link was found, that
 * address is downloaded and awaited, so the chain goes on one page at a time.
 */
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using PriviTia.Controls;
using PriviTia.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PriviTia.Services
{
    /// <summary>
    /// Provide access to the announcements web service
    /// </summary>
    /// <seealso cref="PriviTia.Controls.HttpClientService{PriviTia.Models.News}" />
    public class HardNewsService : HttpClientService<News>
    {
        #region Fields

        /// <summary>
        /// Looked up once from ServicesCollection by this class's name; besides being the first
        /// address fetched, it is compared with BaseUrl in ParseAsync to tell the start page apart.
        /// </summary>
        private static readonly Uri URL = ServicesCollection.Uri[nameof(HardNewsService)];
        /// <summary>
        /// Serves both as a color to find and as a color to write: ConfigureFontColors turns fonts
        /// of this color into the highlight and turns #F8DC9B fonts into this one, and
        /// FormatFirstPage treats fonts of this color as headings.
        /// </summary>
        private const string FontColorString = "#CCCCCC";
        private const string HighlightColorString = "#FFCC00";
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HardNewsService"/> class.
        /// </summary>
        public HardNewsService() : base(URL)
        {
            NoCache = false;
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
                // The content and address come from the arguments, so the string is parsed as
                // given while relative src and href values resolve against the page that was
                // fetched.
                using var document = await context.OpenAsync(
                    res => res.Content(source).Address(BaseUrl));

                var blockquote = document.QuerySelector<IHtmlElement>("blockquote");
                // A page without a blockquote yields no News and no next-page request.
                if (blockquote is null)
                {
                    return true;
                }

                if (Equals(URL.ToString(), BaseUrl))
                {
                    // Runs before the color swap for a reason: FormatFirstPage picks headings by
                    // the original #CCCCCC color, but after ConfigureFontColors those fonts would
                    // be #FFCC00 and former #F8DC9B fonts would carry #CCCCCC instead.
                    FormatFirstPage(document, blockquote);
                }

                ConfigureFontColors(blockquote);
                await ConfigureVideosIframeAsync(document, blockquote);

                // Both the share paragraph and the paragraph holding the next-page link are
                // removed here, so neither ends up in the text read below.
                var nextUrl = ClearScriptsAndGetNextPageUrl(blockquote);

                // When the blockquote contains a b element, only the inner HTML of the first one
                // becomes the text; otherwise the whole blockquote's inner HTML is used.
                var text = blockquote.QuerySelector("b")?.InnerHtml ?? blockquote.InnerHtml;
                var description = document.QuerySelector(@"meta[name=description]")?.Attributes["content"]?.Value;
                OnReceived(new News(document.Title, description, BaseUrl, text));

                if (string.IsNullOrWhiteSpace(nextUrl))
                {
                    return true;
                }

                // Awaited rather than fired off, so this call completes only after the next page's
                // download task does, and it then returns false instead of true.
                await DownloadAsync(nextUrl);

                return false;
            }
            catch (Exception e)
            {
                OnFail(e);
                // The failure is reported through OnFail and still rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// Configures the font colors.
        /// </summary>
        /// <param name="blockquote">The blockquote.</param>
        private static void ConfigureFontColors(IHtmlElement blockquote)
        {
            if (blockquote is null)
            {
                return;
            }

            var fonts = blockquote.QuerySelectorAll("font");
            foreach (var item in fonts)
            {
                item.RemoveAttribute("size");
                item.RemoveAttribute("face");

                // The switch compares exact strings, so only these upper-case spellings match.
                // Each font is visited once, so a font that went from #F8DC9B to #CCCCCC is not
                // carried on to #FFCC00, and other colors are left alone.
                switch (item.GetAttribute("color"))
                {
                    case FontColorString:
                        item.SetAttribute("color", HighlightColorString);
                        break;
                    case "#F8DC9B":
                        item.SetAttribute("color", FontColorString);
                        break;
                }
            }
        }

        private static async Task ConfigureVideosIframeAsync(IDocument document, IHtmlElement blockquote)
        {
            var iframes = blockquote.QuerySelectorAll<IHtmlInlineFrameElement>(@"iframe");
            // Iframes are passed to HtmlFactory one at a time, each awaited before the next
            // starts.
            foreach (var iframe in iframes)
            {
                await HtmlFactory.ConfigureVideosThumbnailsAsync(document, iframe);
            }
        }

        private static void FormatFirstPage(IDocument document, IHtmlElement blockquote)
        {
            var paragraphs = blockquote.QuerySelectorAll<IHtmlParagraphElement>(@"p");
            foreach (var paragraph in paragraphs)
            {
                // Only paragraphs whose first element child is an image are rebuilt; all others
                // are left as they are.
                var image = paragraph.FirstElementChild as IHtmlImageElement;
                if (!(image is null))
                {
                    paragraph.SetAttribute("style", "padding: 10px 0 5px 0");
                    image.RemoveAttribute("height");
                    image.RemoveAttribute("alt");
                    image.RemoveAttribute("border");
                    image.RemoveAttribute("width");
                    // Writes back the value of the Source property, which AngleSharp resolves
                    // against the document address, so a relative src becomes absolute.
                    image.SetAttribute(@"src", image.Source);

                    // Line breaks are removed because each heading and value pair below is rebuilt
                    // as its own block div.
                    var breakRows = paragraph.QuerySelectorAll<IHtmlBreakRowElement>(@"br");
                    foreach (var br in breakRows)
                    {
                        br.RemoveFromParent();
                    }

                    // Each base-colored font is taken as a heading, and the text node right after
                    // it as the value. Both are rebuilt as a highlighted line above a plain line; a
                    // font with no text right after it (the last one, say) gets an empty value.
                    var fonts = paragraph.QuerySelectorAll(@"font").Where(font => font.GetAttribute("color") == FontColorString);
                    foreach (var font in fonts)
                    {
                        var heading = document.CreateElement<IHtmlDivElement>();
                        heading.SetAttribute("style", $"color: {HighlightColorString}");
                        heading.TextContent = font.TextContent;
                        var value = document.CreateElement<IHtmlDivElement>();
                        // Spaces, dashes and colons are cut from both ends, so a trailing text of
                        // ": Rock - " gives "Rock".
                        value.TextContent = (font.NextSibling as IText)?.TextContent.Trim(' ', '-', ':');
                        var div = document.CreateElement<IHtmlDivElement>();
                        div.SetAttribute("style", "margin-bottom: 10px");
                        div.Append(heading, value);
                        // The new div is appended at the end of the paragraph, so rebuilt pairs
                        // come after the image in the order their fonts were found.
                        paragraph.AppendChild(div);
                        (font.NextSibling as IText)?.TextContent = string.Empty;
                        // The trailing text is blanked first because once the font is detached it
                        // has no next sibling left to reach.
                        font.RemoveFromParent();
                    }
                }
            }
        }

        private static string ClearScriptsAndGetNextPageUrl(IHtmlElement blockquote)
        {
            // The paragraph around the share-button element is removed by emptying its outer HTML.
            var scripts = blockquote.QuerySelector<IHtmlElement>(".st_sharethis_large")?.Closest("p");
            if (!(scripts is null))
            {
                scripts.OuterHtml = string.Empty;
            }

            var anchors = blockquote.QuerySelectorAll<IHtmlAnchorElement>(@"a");
            if (anchors is null || !anchors.Any())
            {
                return null;
            }
            // Of the anchors whose text starts with "HardNews Page", the last one is taken as the
            // next page; without such an anchor null is returned and ParseAsync stops after this
            // page.
            var anchor = anchors.LastOrDefault(i => i.TextContent.StartsWith(@"HardNews Page"));
            if (anchor is null)
            {
                return null;
            }

            // The link is read before its paragraph is emptied below.
            var url = anchor.Href;
            var parent = anchor.Closest("p");
            if (!(parent is null))
            {
                parent.OuterHtml = string.Empty;
            }

            return url;
        }
        #endregion Methods
    }
}
