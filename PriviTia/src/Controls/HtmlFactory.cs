using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using PriviTia.Properties;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PriviTia.Controls
{
    /// <summary>
    /// Builds the pages the news web views show.
    /// </summary>
    public static class HtmlFactory
    {
        private static readonly Regex YoutubeId = new Regex(@"(?:youtube(?:-nocookie)?\.com/(?:embed/|watch\?v=)|youtu\.be/)([\w-]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Wraps an article body in Resources.Template.
        /// </summary>
        public static string Create(string content) => string.Format(Resources.Template, content ?? string.Empty);

        /// <summary>
        /// Replaces a video frame by a thumbnail that links to the video: YouTube's own thumbnail
        /// through Resources.TemplateYoutube, else the VideoUnknow picture.
        /// </summary>
        public static Task ConfigureVideosThumbnailsAsync(IDocument document, IHtmlInlineFrameElement iframe)
        {
            var match = YoutubeId.Match(iframe.Source ?? string.Empty);
            var thumbnail = document.CreateElement<IHtmlDivElement>();
            thumbnail.InnerHtml = match.Success
                ? string.Format(Resources.TemplateYoutube, match.Groups[1].Value)
                : $"<a href=\"{iframe.Source}\"><img src=\"data:image/png;base64,{Convert.ToBase64String(Resources.VideoUnknow)}\" alt=\"Video\"/></a>";
            iframe.Replace(thumbnail);

            return Task.CompletedTask;
        }
    }
}
