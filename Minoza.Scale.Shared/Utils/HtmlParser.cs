/*
 * Turns an HTML fragment into plain text, returning an empty string for null or empty input.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Minoza.Scale.Shared.Utils
{
    public static class HtmlParser
    {
        public static string HtmlToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return string.Empty;
            }

            const string tagWhiteSpace = @"(>|$)(\W|\n|\r)+<";
            const string stripFormatting = @"<[^>]*(>|$)";
            const string lineBreak = @"<(br|BR)\s{0,1}\/{0,1}>";
            const string paragraph = @"<(p|P)\s{0,1}\/{0,1}>";
            var lineBreakRegex = new Regex(lineBreak, RegexOptions.Multiline);
            var stripFormattingRegex = new Regex(stripFormatting, RegexOptions.Multiline);
            var tagWhiteSpaceRegex = new Regex(tagWhiteSpace, RegexOptions.Multiline);
            var paragraphRegex = new Regex(paragraph, RegexOptions.Multiline);

            var text = html;
            // Entities are decoded first, so text written as &lt;b&gt; becomes <b> and the last
            // step then removes it as a tag.
            text = WebUtility.HtmlDecode(text);
            text = tagWhiteSpaceRegex.Replace(text, "><");
            text = lineBreakRegex.Replace(text, Environment.NewLine);
            text = paragraphRegex.Replace(text, Environment.NewLine);
            // Runs after br and p tags become newlines, which it would otherwise delete; for
            // example <p>Hi<br/>there</p> becomes a newline, Hi, a newline, there, and the closing
            // </p> is simply stripped.
            text = stripFormattingRegex.Replace(text, string.Empty);

            return text;
        }
    }
}
