/*
 * Strips HTML to plain text; a TruncateLength above 0 also shortens it.
 */
using System;

using System.Text.RegularExpressions;

namespace CALDAREN.Shared.Helpers
{
    public static class HtmlHelpers
    {
        public static string HtmlStripper(string value, int TruncateLength = 0)
        {
            // A space after each '>' keeps adjacent tags from merging text, so '<p>a</p><p>b</p>'
            // ends as 'a b', not 'ab'.
            value = value.Replace(">", "> ");

            value = Regex.Replace(value, "<.*?>|&nbsp;", string.Empty).Trim();
            value = Regex.Replace(value, @"\s{2,}", " ").Trim();

            if (TruncateLength > 0)
            {
                value = Truncate(value, TruncateLength);
            }
            return value;
        }

        public static string Truncate(string value, int maxChars)
        {
            // The result is exactly maxChars long, so 'Hello world' with 8 gives 'Hello...'; a
            // maxChars below 3 throws when truncation is needed.
            return value.Length <= maxChars ? value : value.Substring(0, maxChars - "...".Length) + "...";
        }
    }
}
