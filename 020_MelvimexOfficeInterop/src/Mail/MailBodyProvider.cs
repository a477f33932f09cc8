/*
 * GetBody returns a plain-text body unchanged. For an HTML body, it walks the attachments through
 * nested Managed calls, one for the collection and one for each attachment. Every content id the
 * body refers to is rewritten to carry subPath, and the rewritten ids are returned alongside the
 * body. A failure during the walk is logged, and the body is returned as rewritten up to that
 * point.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Reads the body of a mail (HTML unless the mail is plain text) and the content ids of the
    /// inline images it refers to as "cid:".
    /// </summary>
    internal class MailBodyProvider : IMailBodyProvider
    {
        /// <summary>
        /// This is the schema name handed to PropertyAccessor.GetProperty to read an attachment's
        /// content id.
        /// </summary>
        private const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

        private readonly IComObjectManager _com;
        private readonly ILogger<MailBodyProvider> _logger;

        public MailBodyProvider(IComObjectManager comObjectManager, ILogger<MailBodyProvider> logger)
        {
            _com = comObjectManager;
            _logger = logger;
        }

        public (string body, IEnumerable<string> inlineImages) GetBody(MailItem mailItem, string? subPath = null, bool extractInlineImages = true)
        {
            var inlineImages = new List<string>();
            // A null mail yields an empty body and an empty list instead of an error.
            if (mailItem == null)
            {
                return (string.Empty, inlineImages);
            }

            // Plain-text mails skip the attachment walk completely, so their image list is always
            // empty.
            if (mailItem.BodyFormat == OlBodyFormat.olFormatPlain)
            {
                return (mailItem.Body ?? string.Empty, inlineImages);
            }

            var body = mailItem.HTMLBody ?? string.Empty;
            if (!extractInlineImages)
            {
                return (body, inlineImages);
            }

            try
            {
                _com.Managed(
                    () => mailItem.Attachments,
                    attachments =>
                    {
                        // Outlook collections start at index 1, so i runs from 1 up to and
                        // including Count.
                        for (int i = 1; i <= attachments.Count; i++)
                        {
                            _com.Managed(
                                () => attachments[i],
                                attachment =>
                                {
                                    var contentId = GetContentId(attachment);
                                    // Attachments are skipped when they have no content id, or
                                    // when the body never contains "cid:" followed by that id,
                                    // compared without regard to case.
                                    if (string.IsNullOrWhiteSpace(contentId) || body.IndexOf("cid:" + contentId, StringComparison.OrdinalIgnoreCase) < 0)
                                    {
                                        return;
                                    }

                                    // The mail's path makes the id unique among the images of several mails.
                                    var uniqueContentId = string.IsNullOrWhiteSpace(subPath) ? contentId : subPath + "/" + contentId;
                                    // The lambda captures body, so each rewrite is visible to
                                    // later attachments and to the final return. For example,
                                    // subPath "a/b" and content id "img1" turn every "cid:img1"
                                    // into "cid:a/b/img1", and "a/b/img1" is added to the list.
                                    body = ReplaceIgnoreCase(body, "cid:" + contentId, "cid:" + uniqueContentId);
                                    inlineImages.Add(uniqueContentId);
                                });
                        }
                    });
            }
            catch (System.Exception ex)
            {
                // The exception is logged and not rethrown, so the caller still receives the body
                // and the ids collected before the failure.
                _logger.LogError(ex);
            }

            return (body, inlineImages);
        }

        private static string GetContentId(Attachment attachment)
        {
            try
            {
                // The `as` cast also turns a value that is not a string into null, so such an
                // attachment is treated as having no content id.
                return attachment.PropertyAccessor.GetProperty(PR_ATTACH_CONTENT_ID) as string;
            }
            catch (System.Exception)
            {
                // Attachments without a content id are no inline images.
                return null;
            }
        }

        private static string ReplaceIgnoreCase(string text, string oldValue, string newValue)
        {
            // The old value is regex-escaped so it matches literally, and each "$" in the new
            // value is doubled so Regex.Replace inserts it as a literal "$" instead of reading it
            // as a group reference.
            return System.Text.RegularExpressions.Regex.Replace(text, System.Text.RegularExpressions.Regex.Escape(oldValue), newValue.Replace("$", "$$"), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }
}
