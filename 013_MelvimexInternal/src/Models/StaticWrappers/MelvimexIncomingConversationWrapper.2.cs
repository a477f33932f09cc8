using Melvimex.Common;
using Melvimex.Core.Config;

namespace Melvimex.Internal.Models.StaticWrappers
{
    /// <summary>
    /// Builds the HTML footer that links a message to its conversation in the Melvimex web app.
    /// </summary>
    public static class MelvimexIncomingConversationWrapper
    {
        /// <summary>
        /// Returns one table row with a small image, a localized label and a localized link text.
        /// Colours come from the resource RGB values converted to hex. The link is the configured
        /// web app address followed by conversations/view/ and the given id, which is inserted as
        /// given.
        /// </summary>
        public static string GetMelvimexMessageFooterHtml(string conversationId)
        {
            return $"<br>" +
                   $"<table " +
                   $"style='" +
                   $"font-family: {Resources.MelvimexHTMLFontFamily}; " +
                   $"font-size: 12px; " +
                   $"font-weight: 400; " +
                   $"line-height: 8px; " +
                   $"color: {Resources.FromRgbToHex(Resources.MelvimexGray3)}; " +
                   $"vertical-align: middle; " +
                   $"border-collapse: collapse; " +
                   $"border-spacing: 0;'>" +
                   $"<tr>" +
                   $"<td style=\'padding-right:4px\'>" +
                   $" <img src=\'https://media.example/email/logo_small_20px.png\', height = \'16\', width = \'16\'></td>" +
                   $"<td>" +
                   $"<td>" +
                   $"{ResourceProvider.GetString("melvimexSentItemPlaceholderInto_Text")} - " +
                   $"<a " +
                   $"style='" +
                   $"color: {Resources.FromRgbToHex(Resources.MelvimexOrange)}; " +
                   $"text-decoration: none' " +
                   $"href='{SystemConfigurationFacade.CurrentValue.MelvimexWebApp}conversations/view/{conversationId}', target='_blank'>" +
                   $"{ResourceProvider.GetString("melvimexSentItemPlaceholderLink_Text")}</a>" +
                   $"</td></tr></table>";
        }
    }
}
