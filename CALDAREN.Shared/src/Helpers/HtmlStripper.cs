using System.Text.RegularExpressions;

namespace CALDAREN.Shared.Helpers
{
    public static class HtmlStripper
    {
        /// <summary>
        /// A null contentLength returns the full stripped text; a null value throws on Replace.
        /// </summary>
        public static string StrippHtml(string value, int? contentLength)
        {
            // adding a space before the end of the closing tag, in case the tags are nested immediately
            value = value.Replace(">", "> ");
            // The lazy pattern removes each tag separately rather than everything between the
            // first and last bracket.
            value = Regex.Replace(value, "<.*?>|&nbsp;", string.Empty).Trim();

            // make all multiple spaces into one space
            value = Regex.Replace(value, @"\s{2,}", " ").Trim();

            if (contentLength != null)
            {
                // truncate the text to a set number of characters
                value = Truncate(value, (int)contentLength);
            }
            return value;
        }

        /// <summary>
        /// Cuts to maxChars including the three-character ellipsis, so a limit of 10 keeps 7
        /// characters; limits below three throw.
        /// </summary>
        public static string Truncate(string value, int maxChars)
        {
            return value.Length <= maxChars ? value : value.Substring(0, maxChars - "...".Length) + "...";
        }
    }
}
