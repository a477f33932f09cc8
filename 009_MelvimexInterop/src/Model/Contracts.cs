/*
 * Declares the model contracts the interop layer hands out: accounts, attachments, inspector
 * sessions, mail items and recipients, plus an enum of recipient types.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Interop.Model
{
    /// <summary>
    /// The values mirror OlMailRecipientType, so MailItem and Recipient cast between the two
    /// directly.
    /// </summary>
    public enum OutlookRecipientType
    {
        To  = (int)OlMailRecipientType.olTo,
        Cc  = (int)OlMailRecipientType.olCC,
        Bcc = (int)OlMailRecipientType.olBCC
    }
}

namespace Melvimex.Interop.Model.Contracts
{
    public interface IAccount
    {
        string? SmtpAddress { get; }
    }

    public interface IAttachment
    {
        string?  Path        { get; }
        int?     Position    { get; }
        string?  DisplayName { get; }
        string?  MimeType    { get; }
    }

    public interface IInspectorSession
    {
        int   Id               { get; }
        bool  Active           { get; }
        /// <summary>
        /// The manager and providers shown never set these flags, so consumers write them.
        /// </summary>
        bool  HasDraftChanged  { get; set; }
        bool  IsDraftSaved     { get; set; }
        IMailItem? MailItem    { get; }
    }

    public interface IMailItem
    {
        /// <summary>
        /// This is an internal interface member, so only this assembly can read the underlying
        /// Outlook item, as SmtpAddressProvider does.
        /// </summary>
        internal Microsoft.Office.Interop.Outlook.MailItem? OutlookMailItem { get; }
        IAccount?                      SendUsingAccount { get; }
        IEnumerable<IRecipient?>       Recipients       { get; }
        IInspectorSession              Owner            { get; }
        void                           AddRecipients(IEnumerable<IRecipient> recipients);
    }

    public interface IRecipient
    {
        string?            Email { get; }
        OutlookRecipientType Type    { get; }
    }
}
