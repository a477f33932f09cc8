using System.Text.RegularExpressions;

namespace Melvimex.Internal.Utils
{
    /// <summary>
    /// Clean-up of message HTML written by Word (Outlook's editor) before it is shown outside Outlook.
    /// </summary>
    public static class HtmlTextUtils
    {
        // Word's conditional comments hold markup meant for Office only (VML shapes, mso settings).
        private static readonly Regex ConditionalComment = new Regex(@"<!--\[if[^\]]*\]>.*?<!\[endif\]-->", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        // Downlevel-revealed markers (<![if !supportLists]> ... <![endif]>) around content every reader shows.
        private static readonly Regex RevealedMarker = new Regex(@"<!\[(if[^\]]*|endif)\]>", RegexOptions.IgnoreCase);

        // Office namespace paragraph tags (<o:p>, </o:p>); their text stays.
        private static readonly Regex OfficeParagraphTag = new Regex(@"</?o:p\s*/?>", RegexOptions.IgnoreCase);

        /// <summary>
        /// Drops Word's Office-only conditional blocks, the markers of its revealed blocks and its o:p tags,
        /// keeping all the text the reader sees. Null or empty input is returned as it is.
        /// </summary>
        public static string CleanHtmlFromWordStylingSideEffects(string html)
        {
            if (string.IsNullOrEmpty(html))
            {
                return html;
            }

            html = ConditionalComment.Replace(html, string.Empty);
            html = RevealedMarker.Replace(html, string.Empty);
            return OfficeParagraphTag.Replace(html, string.Empty);
        }
    }
}
