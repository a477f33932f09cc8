/*
 * Builds the HTML footer for a conversation: a one-row table holding a small logo, a localized
 * text and a localized link to the conversation's page under the configured web app address.
 */
using Melvimex.Common;
using Melvimex.Core.Config;
using Melvimex.Localization.Provider;

// ReSharper disable once CheckNamespace
namespace Melvimex.Internal.Models.StaticWrappers
{
  public static class MelvimexIncomingConversationWrapper
  {
    public static string GetMelvimexMessageFooterHtml(string conversationId)
    {
      var url = SystemConfigurationFacade.CurrentValue.MelvimexWebApp;

      // The configured address is joined directly to "conversations/view/", so it has to end with
      // a slash, and conversationId is inserted unencoded.
      var converationUrl = $"{url}conversations/view/{conversationId}";

      // Colours come from shared resources as RGB values and are converted to hex for the inline
      // styles.
      var footerHtml = $"<br><table style='font-family: {Common.Resources.MelvimexHTMLFontFamily}; font-size: 12px; font-weight: 400; line-height: 8px; color: {Common.Resources.FromRgbToHex(Common.Resources.MelvimexGray3)}; vertical-align: middle; border-collapse: collapse; border-spacing: 0;'>"
                             + "<tr>"
                             + $"<td style='padding-right:4px'> <img src='https://media.example/email/logo_small_20px.png', height = '16', width = '16'></td>"
                             + $"<td><td>{ResourceProvider.GetString("melvimexSentItemPlaceholderInto_Text", true, "")} - <a style='color: {Common.Resources.FromRgbToHex(Common.Resources.MelvimexOrange)}; text-decoration: none' href='{converationUrl}', target='_blank'>{ResourceProvider.GetString("melvimexSentItemPlaceholderLink_Text", true, "")}</a></td>"
                             + $"</tr>"
                             + $"</table>";
      return footerHtml;
    }
  }

}
