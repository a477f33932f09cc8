/*
 * Builds message wrappers from an Outlook mail item. It first resolves or creates the item's
 * message id, then asks the matching factory's GetOrCreate for the message under that id.
 */
using System;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Common;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Office.Interop.Messages;

namespace Melvimex.OfficePlugin.Controllers.OutlookUtils;

internal static class MelvimexObjectUtils
{
    [Obsolete("Use IMelvimexMessageFactory.Create instead.")]
    public static IMelvimexIncomingMessage? GetIncomingMessageFromMail(this MailItem mail)
    {
        var messageResolver = MelvimexCore.Get<IMelvimexMessageIdResolver>();
        var messageId = messageResolver.GetOrCreate(mail);

        var messageFactory = MelvimexCore.Get<IMelvimexMessageFactory>();
        // A factory result of another type makes this cast throw, while a null result passes
        // through as null.
        return (IMelvimexIncomingMessage?)messageFactory.GetOrCreate(messageId, mail);
    }

    /// <summary>
    /// Same flow as the incoming case, but sendWithMelvimex is passed to the draft factory.
    /// </summary>
    [Obsolete("Use IMelvimexDraftMessageFactory.Create instead.")]
    public static IMelvimexMessageOutlookEmail? GetDraftMessageFromMail(this MailItem mail, bool sendWithMelvimex = false)
    {
        var messageResolver = MelvimexCore.Get<IMelvimexMessageIdResolver>();
        var messageId = messageResolver.GetOrCreate(mail);

        var draftMessageFactory = MelvimexCore.Get<IMelvimexDraftMessageFactory>();
        // The draft factory's result is cast to the Outlook email type, so a result of a different
        // type throws here.
        return (IMelvimexMessageOutlookEmail?)draftMessageFactory.GetOrCreate(messageId, mail, sendWithMelvimex);
    }
}
