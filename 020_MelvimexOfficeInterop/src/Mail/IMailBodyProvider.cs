using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;

namespace Melvimex.Office.Interop.Mail;

/// <summary>
/// Returns a message body together with its inline images.
/// </summary>
public interface IMailBodyProvider
{
    /// <summary>
    /// Get the body of the mail item and any inline images.
    /// </summary>
    /// <param name="subPath">The path of the mailitem, used to make the cid's of the images unique.</param>
    (string body, IEnumerable<string> inlineImages) GetBody(MailItem mailItem, string? subPath = null, bool extractInlineImages = true);
}
