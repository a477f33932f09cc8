using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;
using Redemption;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.OfficePlugin.Models.Contracts;
using Melvimex.OfficePlugin.Utils;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Exception = System.Exception;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils;

/// <summary>
/// Static helpers for Outlook mail items. Failures are logged and turned into false or null, except
/// where noted.
/// </summary>
internal static class MailItemUtils
{
    private const int MAXIMUM_HTML_CHARACTER_LENGTH_FOR_REGEX_MATCHING = 1000;

    /// <summary>
    /// Check if an attachment is an inline image by searching the name of an attachment in the inline images of the original <paramref name="htmlBody"/>.
    /// </summary>
    /// <param name="htmlBody">The HTML of the original MailItem where the attachments will be checked against.</param>
    /// <param name="attachmentExt">The attachmentExtended with the MSO attachment we're going to check if it's an inlineImage, and the filename that will be checked in the HTML.</param>
    /// <returns>True if this attachment is an inline image in the HTML, false if this attachment isn't an inline image in the HTML.</returns>
    internal static bool IsAttachmentInlineImage(string htmlBody, IAttachmentExtended attachmentExt)
    {
        if (string.IsNullOrWhiteSpace(htmlBody)) return false;

        var attachmentFileName = attachmentExt.Info?.Name;

        if (string.IsNullOrWhiteSpace(attachmentFileName)) return false;

        try
        {
            var regexInlineImage = GetInlineImageRegex(attachmentFileName);

            // Bodies over 2000 characters are matched in 1000-character chunks, and each
            // neighbouring pair is joined so a tag cut at a chunk border is still found. For
            // example, 4500 characters gives chunks of 1000, 1000, 1000, 1000 and 500, and the
            // four joined pairs are tested. No single regex run covers more than 2000 characters.
            if (htmlBody.Length > 2 * 1000)
            {
                var allChunks = htmlBody.Chunk(MAXIMUM_HTML_CHARACTER_LENGTH_FOR_REGEX_MATCHING);

                for (var i = 1; i < allChunks.Count(); i++)
                    if (regexInlineImage.Matches(allChunks.ElementAt(i - 1) + allChunks.ElementAt(i)).Count > 0)
                        return true;
            }
            else
            {
                var regexMatchAmount = regexInlineImage.Matches(htmlBody).Count;
                return regexMatchAmount > 0;
            }
        }
        catch (Exception e)
        {
            // Regex errors are logged and the attachment is treated as not inline.
            MelvimexCore.Get<ILogger>().LogException(e);
        }

        return false;
    }

    internal static bool IsAttachmentInlineImage(Attachment attachment)
    {
        // A .msg attachment never counts as inline. By-value and embedded items count as inline
        // only when their Size is 0, and every other type returns false.
        if (!attachment.FileName.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
            if (attachment.Type == OlAttachmentType.olByValue || attachment.Type == OlAttachmentType.olEmbeddeditem)
                return attachment.Size == 0;

        return false;
    }

    private static Regex GetInlineImageRegex(string attachmentName)
    {
        // The name is escaped so characters such as '.' in the file name match literally.
        var escapedAttachmentName = Regex.Escape(attachmentName);
        // The name must be followed by a closing quote and then whitespace, a literal '.', or '>'.
        var exactAttachmentMatch = "(.*)(" + escapedAttachmentName + ")(.*)(\"([.\\s]|>))";
        string regularInlineImage = "(<img.*src=\")" + exactAttachmentMatch;
        // VML imagedata tags are matched as well as plain img tags.
        var alternativeInlineImage = "<v:imagedata src=\"" + exactAttachmentMatch;

        return new Regex("(" + regularInlineImage + ")|(" + alternativeInlineImage + ")",
            RegexOptions.Compiled);
    }

    /// <summary>
    /// Add recipient(s) to given MailItem
    /// </summary>
    /// <param name="mailToAddTo">The RDOMail to add the recipient to</param>
    /// <param name="recipientsToAdd">List of string-int combinations. Int to specify the type of the recipient you want to add(for example: To, Cc or Bcc)</param>
    public static void AddRecipients(IRDOMail mailToAddTo, List<(string ToAdd, int RecipientType)> recipientsToAdd)
    {
        IRDORecipients? recipients = null;
        try
        {
            recipients = mailToAddTo.Recipients;
            // we use int "recipientType" to hold the type of the recipient we're trying to add. Redemption uses this
            // value to identify who this e-mail is meant for (address => best known as To, CC or BCC).
            foreach (var recipientInfo in recipientsToAdd)
            {
                // Invalid addresses are skipped without logging.
                if (!GeneralUtils.IsValidEmailAddress(recipientInfo.ToAdd))
                    continue;

                IRDORecipient? addedRecipient = null;
                // Each recipient has its own try, so one failing Add or Resolve does not stop the
                // rest. Each recipient is released in finally.
                try
                {
                    addedRecipient = recipients.Add(recipientInfo.ToAdd);
                    addedRecipient.Type = recipientInfo.RecipientType;
                    addedRecipient.Resolve(Type.Missing, Type.Missing);
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<ILogger>().LogException(e);
                }
                finally
                {
                    ReleaserUtils.TryRelease(addedRecipient);
                }
            }
        }
        finally
        {
            // The collection is released even when getting it or iterating throws. Such exceptions
            // are not caught here.
            ReleaserUtils.TryRelease(recipients);
        }
    }

    /// <summary>
    /// Every address is added as a To recipient.
    /// </summary>
    public static void AddRecipients(IRDOMail mailToAddTo, List<string> recipientsToAdd)
    {
        var recipientsWithType = new List<(string ToAdd, int RecipientType)>();

        foreach (var recipient in recipientsToAdd)
            recipientsWithType.Add((recipient, (int)OlMailRecipientType.olTo));

        AddRecipients(mailToAddTo, recipientsWithType);
    }

    public static void AddRecipients(IRDOMail mailToAddTo, string recipientToAdd,
        int recipientType = (int)OlMailRecipientType.olTo)
    {
        AddRecipients(mailToAddTo, new List<(string ToAdd, int RecipientType)> { (recipientToAdd, recipientType) });
    }

    /// <summary>
    /// Returns null when the lookup throws or the item is not a MailItem. The namespace reference
    /// is released on every call.
    /// </summary>
    public static MailItem GetMailItemFromEntryId(string entryId, string? storeId = null)
    {
        MailItem? mail = null;
        NameSpace? adminNameSpace = null;
        try
        {
            adminNameSpace = OutlookActions.NameSpace;
            mail = adminNameSpace.GetItemFromID(entryId, storeId) as MailItem;
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>().LogError("Fetching Outlook.MailItem failed.", e);
        }
        finally
        {
            ReleaserUtils.TryRelease(adminNameSpace);
        }

        return mail;
    }

    public static MailItem? CreateMail()
    {
        try
        {
            // Returns null if creating the item throws.
            return (MailItem)OutlookActions.OutlookApp.CreateItem(OlItemType.olMailItem);
        }
        catch (Exception e)
        {
            MelvimexCore.Get<ILogger>().LogException(e);
            return null;
        }
    }
}
