/*
 * Keeps a draft message's stored body in step with its Outlook MailItem. UpdateBody first copies
 * the item's subject onto the conversation. It then works out the body type, turning rich text
 * into HTML when sending with Melvimex. Next it pulls plain text from the Word editor, falling
 * back to MailItem.Body, and stores it as the validation text. Both setters record the original
 * subject and recipients once and report whether the type or text changed. Exceptions are logged
 * and reported as no change.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Linq;
using Melvimex;
using Melvimex.Configuration;
using Melvimex.Mail;
using Melvimex.Messages;
using HtmlAgilityPack;
using PreMailer.Net;
using Melvimex.Office.Interop.Mail;

namespace Melvimex.Office.Interop.Messages
{
    internal class MelvimexDraftMessageUpdater : IMelvimexDraftMessageUpdater
    {
        private readonly IMailUtilities _mailUtilities;
        private readonly IComObjectReleaser _releaser;
        private readonly ILogger<MelvimexDraftMessageUpdater> _logger;

        public MelvimexDraftMessageUpdater(
            IMailUtilities mailUtilities,
            IComObjectReleaser releaser,
            ILogger<MelvimexDraftMessageUpdater> logger)
        {
            _mailUtilities = mailUtilities;
            _releaser = releaser;
            _logger = logger;
        }

        /// <summary>
        /// This returns true only when the body type or text differs from what is stored. The
        /// original subject and recipients are still captured on the first call, even when the
        /// result is false.
        /// </summary>
        public bool SetBody(IMelvimexDraftMessage message, BodyType bodyType, string bodyText)
        {
            try
            {
                // The baseline is captured before the equality check, so it reflects the message
                // as first seen by either setter.
                if (message.Bodies.OriginalSubject is null)
                {
                    message.Bodies.OriginalSubject = message.GetConversation().Subject ?? string.Empty;
                }
                if (message.Bodies.OriginalRecipients is null)
                {
                    message.Bodies.OriginalRecipients = AllRecipients(message);
                }

                if (message.Bodies.BodyType == bodyType && message.Bodies.BodyText == bodyText)
                {
                    return false;
                }

                message.Bodies.BodyType = bodyType;
                message.Bodies.BodyText = bodyText;

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, message.GetAccount());
            }
            return false;
        }

        public bool UpdateBody(IMelvimexDraftMessage message, MailItem mailItem)
        {
            // A finalized body is never refreshed from the MailItem.
            if (message is null || message.IsBodyFinalized || mailItem is null)
            {
                return false;
            }

            try
            {
                if (message.GetConversation().Subject != mailItem.Subject)
                {
                    message.GetConversation().Subject = mailItem.Subject;
                }

                // This can change the MailItem's format from rich text to HTML as a side effect.
                var bodyType = GetBodyType(mailItem, message.SendWithMelvimex);
                var bodyTextForValidation = GetMailBodyForValidation(mailItem);

                var isChanged = SetBodyForValidation(message, bodyType, bodyTextForValidation);

                if (isChanged)
                {
                    _logger.LogDebug($"Body set to plain text version");
                }
                return isChanged;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, message?.GetAccount());
            }
            return false;
        }

        private BodyType GetBodyType(MailItem mailItem, bool sendWithMelvimex = false)
        {
            // Rich text is switched to HTML only when sending with Melvimex; HTMLBody is read
            // before the format change and written back after it to keep the content.
            if (mailItem.BodyFormat == OlBodyFormat.olFormatRichText && sendWithMelvimex)
            {
                var htmlBody = mailItem.HTMLBody;
                mailItem.BodyFormat = OlBodyFormat.olFormatHTML;
                mailItem.HTMLBody = htmlBody;
            }
            // Anything not HTML, including rich text not sent with Melvimex, is reported as Text.
            return mailItem.BodyFormat != OlBodyFormat.olFormatHTML ? BodyType.PlainText : BodyType.HTML;
        }

        private bool SetBodyForValidation(IMelvimexDraftMessage message, BodyType bodyType, string bodyTextForValidation)
        {
            try
            {
                if (message.Bodies.OriginalSubject is null)
                {
                    message.Bodies.OriginalSubject = message.GetConversation().Subject ?? string.Empty;
                }

                if (message.Bodies.OriginalRecipients is null)
                {
                    message.Bodies.OriginalRecipients = AllRecipients(message);
                }

                // Only the validation text is compared here; BodyText is left untouched.
                if (message.Bodies.BodyType == bodyType && message.Bodies.BodyTextForValidation == bodyTextForValidation)
                {
                    return false;
                }

                message.Bodies.BodyType = bodyType;
                message.Bodies.BodyTextForValidation = bodyTextForValidation;

                return true;
            }
            catch (Exception exc)
            {
                _logger.LogError(exc, message.GetAccount());
            }
            return false;
        }

        private string AllRecipients(IMelvimexDraftMessage message)
        {
            // Recipients without a contact are skipped, and the canonical addresses are sorted, so
            // reordering recipients does not change the string. For example, b@x and a@x give
            // "a@x;b@x".
            return string.Join(";", message.GetRecipients().GetRecipients()
                .Where(c => c.GetContact() != null)
                .Select(r => r.GetContact().EmailAddress.Canonical).OrderBy(s => s).ToList());
        }

        private string GetMailBodyForValidation(MailItem mailItem)
        {
            // This stays null if both reads fail, and the null then goes on as the validation
            // text.
            string body = null;
            try
            {
                if (mailItem.BodyFormat == OlBodyFormat.olFormatPlain)
                {
                    // mail.Body returns the plain text version
                    body = mailItem.Body;
                }
                else
                {
                    // The Word editor text is preferred. MailItem.Body is used when the editor
                    // gives null, either because there is no editor or because reading it threw.
                    body = GetMailPlainBodyTextFromWordDocument(mailItem) ?? mailItem.Body;
                }
            }
            catch (Exception exc)
            {
                _logger.LogError(exc);
            }
            return body;
        }

        private string GetMailPlainBodyTextFromWordDocument(MailItem mailItem)
        {
            Microsoft.Office.Interop.Word.Document document = null;
            string body = null;
            try
            {
                document = _mailUtilities.GetWordEditorFromMail(mailItem);
                // Word uses a bare "\r" between paragraphs. Each "\r" followed by a space becomes
                // "\r\n ", so "a\r b" turns into "a\r\n b".
                body = document?.Range(Type.Missing, Type.Missing).Text.Replace("\r ", "\r\n ");
            }
            catch (Exception ex)
            {
                // This is logged only at information level because the caller falls back to
                // MailItem.Body.
                _logger.LogInformation(ex, $"Body is null in GetWordEditorFromMail, Trying mail.Body, Version: {SystemConfigurationManager.Instance.Get().OutlookVersionYearString}: " + ex.Message);
            }
            finally
            {
                // The COM document is released even when reading fails; it is null if no editor
                // was obtained.
                _releaser.TryRelease(document);
            }
            return body;
        }
    }
}
