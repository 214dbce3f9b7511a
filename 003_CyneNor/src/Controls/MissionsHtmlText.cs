/*
 * TextBlock that renders a small subset of HTML, held in the Html property, into WPF inlines.
 * Every change of Html clears the inlines and rebuilds them. Script, style and iframe elements are
 * dropped with their content. The rest is split into tags and text, and a stack of open Spans
 * decides where each piece goes. Formatting tags become Spans with weight, style, decoration, size
 * or colour; block tags add line breaks; unknown tags are dropped but their text stays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CyneNor.Controls
{
    public sealed class MissionsHtmlText : TextBlock
    {
        /// <summary>
        /// Each match is either a whole tag or a run of text up to the next '&lt;'.
        /// </summary>
        private static readonly Regex Tokens = new Regex("<[^>]*>|[^<]+", RegexOptions.Compiled);
        private static readonly Regex TagName = new Regex("^</?\\s*([a-z0-9]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Captures the value after "color:" or "color=", either as a hex code of 3 to 8 digits or
        /// as a colour name. A preceding letter, digit, underscore or hyphen blocks the match, so
        /// background-color is not read as a colour.
        /// </summary>
        private static readonly Regex ColorValue = new Regex("(?<![-\\w])(?:color\\s*:\\s*|color\\s*=\\s*['\"\\s]*)(#[0-9a-f]{3,8}|[a-z]+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.Register(nameof(Html), typeof(string), typeof(MissionsHtmlText), new PropertyMetadata("", OnHtmlChanged));

        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        private static void OnHtmlChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            ((MissionsHtmlText)target).Render(args.NewValue as string ?? "");
        }

        private void Render(string html)
        {
            Inlines.Clear();
            html = Regex.Replace(html, "<(script|style|iframe)\\b[^>]*>.*?</\\1\\s*>", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var open = new Stack<KeyValuePair<string, Span>>();
            foreach (Match m in Tokens.Matches(html))
            {
                // New content goes into the innermost open Span, or into the TextBlock itself when
                // no Span is open.
                var target = open.Count > 0 ? open.Peek().Value.Inlines : Inlines;
                var s = m.Value;
                if (!s.StartsWith("<", System.StringComparison.Ordinal))
                {
                    // Runs of whitespace collapse to one space before entities are decoded, so an
                    // encoded space survives the collapse.
                    target.Add(new Run(WebUtility.HtmlDecode(Regex.Replace(s, "\\s+", " "))));
                    continue;
                }
                var tag = TagName.Match(s).Groups[1].Value.ToLowerInvariant();
                var closing = s.StartsWith("</", System.StringComparison.Ordinal);
                var block = tag == "p" || tag == "div" || tag == "li" || Regex.IsMatch(tag, "^h[1-6]$");
                if (closing)
                {
                    // A closing tag with no matching open entry is ignored. Otherwise every entry
                    // above the match is popped along with it, which also closes tags left open
                    // inside it.
                    if (open.Any(entry => entry.Key == tag))
                        while (open.Count > 0 && open.Pop().Key != tag) { }
                    // A block's closing tag adds its break to whatever container is innermost
                    // after popping.
                    if (block) (open.Count > 0 ? open.Peek().Value.Inlines : Inlines).Add(new LineBreak());
                }
                else if (tag == "br" || tag == "hr")
                {
                    target.Add(new LineBreak());
                }
                else if (tag == "b" || tag == "strong" || tag == "i" || tag == "em" || tag == "u" || tag == "span" || tag == "font" || block)
                {
                    // An opening block adds a break first unless its container is still empty, so
                    // the first paragraph gets no blank line above it.
                    if (block && target.Count > 0) target.Add(new LineBreak());
                    var span = new Span();
                    if (tag == "b" || tag == "strong" || tag.StartsWith("h", System.StringComparison.Ordinal)) span.FontWeight = FontWeights.Bold;
                    // Headings grow by 6 points for h1 down to 1 point for h6; with a 14-point
                    // FontSize, h1 is 20 and h3 is 18.
                    if (Regex.IsMatch(tag, "^h[1-6]$")) span.FontSize = FontSize + 6 - (tag[1] - '1');
                    if (tag == "i" || tag == "em") span.FontStyle = FontStyles.Italic;
                    if (tag == "u") span.TextDecorations = System.Windows.TextDecorations.Underline;
                    var color = ColorValue.Match(s);
                    if (color.Success)
                    {
                        // A colour that ColorConverter rejects with a FormatException leaves the
                        // Span's inherited foreground.
                        try { span.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color.Groups[1].Value)); }
                        catch (System.FormatException) { }
                    }
                    if (tag == "li") span.Inlines.Add(new Run("- "));
                    target.Add(span);
                    // Self-closing tags such as <span/> add an empty Span but are not pushed, so
                    // later content does not nest inside them.
                    if (!s.EndsWith("/>", System.StringComparison.Ordinal)) open.Push(new KeyValuePair<string, Span>(tag, span));
                }
            }
            // Tidies the end so that closing block tags do not leave blank lines under the text.
            TrimTrailingWhitespace(Inlines);
        }

        private static void TrimTrailingWhitespace(InlineCollection inlines)
        {
            // Walks back from the last inline. Breaks and runs that become empty are removed, and
            // Spans are trimmed recursively and removed once emptied. Any non-empty text, or any
            // other kind of inline, stops the walk.
            while (inlines.LastInline is Inline last)
            {
                if (last is Span span)
                {
                    TrimTrailingWhitespace(span.Inlines);
                    if (span.Inlines.Count > 0) break;
                }
                else if (last is Run run)
                {
                    run.Text = run.Text.TrimEnd();
                    if (run.Text.Length > 0) break;
                }
                else if (!(last is LineBreak)) break;
                inlines.Remove(last);
            }
        }
    }
}
