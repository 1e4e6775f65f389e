// Stand-in for what Xamarin.Forms' Android renderers draw and where a finger lands: the visible
// element tree of a page as lines of text, and the things in it that answer a tap, by their names.
// Brackets mark what can be tapped: [button], [frame button's texts], [ad unit]; a list item is
// "- its texts", an image "(file)", a busy indicator "[loading]", a visual state other than Normal
// "(its name)" after its view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Xamarin.Forms.Platform.Android
{
    sealed class ScreenReader
    {
        static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        static readonly Regex link = new Regex(@"<a\s[^>]*?href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex hidden = new Regex(@"<(script|style|head)\b.*?</\1\s*>|<!--.*?-->", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex block = new Regex(@"<(br|p|div|li|h[1-6]|tr|ul|ol|table|section|article|header|footer|iframe|figure)\b[^>]*>|</(p|div|li|h[1-6]|tr|table|section|article|figure)\s*>", RegexOptions.IgnoreCase);
        static readonly Regex tag = new Regex(@"<[^>]*>");
        static readonly Regex space = new Regex(@"[ \t\u00a0]+");

        readonly HashSet<Label> captions = new HashSet<Label>();

        public List<string> Lines { get; } = new List<string>();
        public List<(string[] Names, Action Tap)> Targets { get; } = new List<(string[], Action)>();
        public List<CarouselView> Carousels { get; } = new List<CarouselView>();

        public ScreenReader(Page page)
        {
            Lines.AddRange(Draw(page));
        }

        /// <summary>The element's lines; a visual state other than Normal follows its last line, "(ActiveNormal)".</summary>
        List<string> Draw(Element element)
        {
            if (element is null || element is VisualElement visual && !visual.IsVisible)
                return new List<string>();
            var lines = DrawVisible(element);
            var states = element is VisualElement styled && VisualStateManager.HasVisualStateGroups(styled)
                ? VisualStateManager.GetVisualStateGroups(styled).Select(g => g.CurrentState?.Name).Where(n => n != null && n != "Normal").ToList()
                : new List<string>();
            if (lines.Count > 0 && states.Count > 0)
                lines[^1] += $" ({string.Join(", ", states)})";
            return lines;
        }

        List<string> DrawVisible(Element element)
        {
            var none = new List<string>();

            if (element is View tappable && tappable.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
            {
                var texts = Children(element).SelectMany(Draw).ToList();
                var row = string.Join("  ", texts);
                Targets.Add((texts.Append(row).ToArray(), () =>
                {
                    // Every tap recognizer fires on one tap, whatever its NumberOfTapsRequired;
                    // Xamarin.Forms on Android fires only those whose count the taps match.
                    foreach (var recognizer in tappable.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        recognizer.SendTapped(tappable);
                }));
                return new List<string> { $"[{row}]" };
            }

            switch (element)
            {
                case Label label:
                    return captions.Contains(label) ? none : Split(label.TextType == TextType.Html ? Plain(label.Text) : label.Text ?? label.FormattedText?.ToString());
                case Button button:
                    Targets.Add((new[] { button.Text }, button.SendClicked));
                    return new List<string> { $"[{button.Text}]" };
                case ImageButton imageButton:
                    var name = Name(imageButton);
                    Targets.Add((new[] { name }, () => { imageButton.SendPressed(); imageButton.SendReleased(); imageButton.SendClicked(); }));
                    return new List<string> { $"[{name}]" };
                case Image image:
                    // Only a file source is drawn; an image from a URI, stream or font draws
                    // nothing here, though Xamarin.Forms shows it.
                    return image.Source is FileImageSource file ? new List<string> { $"({file.File})" } : none;
                case ProgressBar bar:
                    // Any behavior turns the bar into "[loading]" here; Xamarin.Forms draws a bar
                    // either way.
                    return new List<string> { bar.Behaviors.Count > 0 ? "[loading]" : $"[progress {bar.Progress * 100:0}%]" };
                case ActivityIndicator indicator:
                    return indicator.IsRunning ? new List<string> { "[loading]" } : none;
                case WebView web:
                    return DrawWeb(web);
                case CarouselView carousel:
                    Carousels.Add(carousel);
                    var items = Items(carousel);
                    var current = carousel.CurrentItem ?? items.ElementAtOrDefault(carousel.Position);
                    // Only the current item is drawn, without the neighbours Xamarin.Forms can
                    // show at the edges.
                    return current is null ? none : DrawItem(carousel, current);
                case ItemsView list:
                    var rows = new List<string>();
                    // Every item is drawn and made tappable, not only those on screen as in a
                    // scrolled Xamarin.Forms list.
                    foreach (var item in Items(list))
                    {
                        var texts = DrawItem(list, item);
                        var row = string.Join("  ", texts);
                        Targets.Add((texts.Append(row).ToArray(), () =>
                        {
                            // The item is selected even when SelectionMode is None, where
                            // Xamarin.Forms ignores the tap; a plain ItemsView takes no selection.
                            if (list is SelectableItemsView selectable)
                                selectable.SelectedItem = item;
                        }));
                        rows.Add("- " + row);
                    }
                    return rows;
                case ContentPage page:
                    return Draw(page.Content);
                case Layout layout:
                    var children = Children(layout).Select(Draw).Where(lines => lines.Count > 0).ToList();
                    return OneRow(layout, children) ? new List<string> { string.Join("  ", children.Select(lines => lines[0])) } : children.SelectMany(lines => lines).ToList();
            }

            // The app's own views that the platform draws (PriviTia.Controls.UI.AdMobView).
            if (element.GetType().Name == "AdMobView")
                return new List<string> { $"[ad {element.GetType().GetProperty("AdUnitId")?.GetValue(element)}]" };
            return none;
        }

        static IEnumerable<Element> Children(Element element) => element switch
        {
            ContentView view => new[] { view.Content },
            ScrollView scroll => new[] { scroll.Content },
            Layout layout => ((ILayoutController)layout).Children,
            _ => Array.Empty<Element>(),
        };

        /// <summary>Side by side: one line each in the columns of one row of a grid, or in a horizontal stack.</summary>
        static bool OneRow(Layout layout, List<List<string>> children) =>
            children.Count > 1 && children.All(lines => lines.Count == 1) && layout switch
            {
                Grid grid => grid.ColumnDefinitions.Count > 1 && grid.Children.Where(c => c.IsVisible).Select(Grid.GetRow).Distinct().Count() == 1,
                StackLayout stack => stack.Orientation == StackOrientation.Horizontal,
                _ => false,
            };

        /// <summary>What a screen reader says for the button, and what marks its caption label as said.</summary>
        string Name(ImageButton button)
        {
            var label = AutomationProperties.GetLabeledBy(button) as Label;
            if (label != null)
                captions.Add(label);
            return AutomationProperties.GetName(button) ?? AutomationProperties.GetHelpText(button) ?? label?.Text ?? (button.Source as FileImageSource)?.File ?? "image";
        }

        static List<object> Items(ItemsView view) => view.ItemsSource?.Cast<object>().ToList() ?? new List<object>();

        /// <summary>The item drawn through the item template, its view kept while the item stays in the list.</summary>
        List<string> DrawItem(ItemsView view, object item)
        {
            var template = view.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, view) : view.ItemTemplate;
            if (template is null)
                return Split(item?.ToString());

            // One view per item, never recycled or rebound, whereas Xamarin.Forms reuses a few
            // item views as the list scrolls.
            var views = itemViews.GetOrCreateValue(view);
            if (!views.TryGetValue(item, out var content))
            {
                var created = template.CreateContent();
                content = created as View ?? (created as ViewCell)?.View;
                if (content is null)
                    return Split(item.ToString());
                view.AddLogicalChild(content);
                content.BindingContext = item;
                views[item] = content;
            }
            return Draw(content);
        }

        List<string> DrawWeb(WebView web)
        {
            // The page is not loaded here; Xamarin.Forms' WebView shows the page at that address.
            if (web.Source is UrlWebViewSource url)
                return new List<string> { $"[web {url.Url}]" };
            if (!(web.Source is HtmlWebViewSource html))
                return new List<string>();

            var text = link.Replace(hidden.Replace(html.Html ?? string.Empty, string.Empty), match =>
            {
                var caption = string.Join(" ", Split(Plain(match.Groups[2].Value)));
                var href = WebUtility.HtmlDecode(match.Groups[1].Value);
                Targets.Add((new[] { caption, href, $"{caption} <{href}>" }, () => Navigate(web, href)));
                return $"{caption} \u0001{href}\u0002";
            });
            return Split(Plain(text)).Select(line => line.Replace('\u0001', '<').Replace('\u0002', '>')).ToList();
        }

        /// <summary>A link is followed unless the page's Navigating handler cancels it.</summary>
        static void Navigate(WebView web, string href)
        {
            var source = new UrlWebViewSource { Url = href };
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, source, href);
            ((IWebViewController)web).SendNavigating(args);
            if (!args.Cancel)
                web.Source = source;
        }

        static string Plain(string html) =>
            html is null ? null : WebUtility.HtmlDecode(tag.Replace(block.Replace(Regex.Replace(hidden.Replace(html, string.Empty), @"\s+", " "), "\n"), string.Empty));

        static List<string> Split(string text) =>
            (text ?? string.Empty).Split('\n').Select(line => space.Replace(line, " ").Trim()).Where(line => line.Length > 0).ToList();
    }
}
