/*
 * Each operation takes the mail together with its Melvimex message id, which an implementation can
 * use as a key for per-message state; the list form of Set writes several headers in one call.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Reads and writes the internet headers of a mail.
    /// </summary>
    public interface IMailHeaderStore
    {
        string Get(string headerName, MailItem mailItem, MelvimexMessageId melvimexMessageId);

        /// <summary>
        /// The message id is optional here but required by the list form of Set.
        /// </summary>
        bool Set(string headerName, string headerValue, MailItem mailItem, MelvimexMessageId melvimexMessageId = null);

        bool Set(List<(string HeaderName, string HeaderValue)> headers, MailItem mailItem, MelvimexMessageId melvimexMessageId);

        void Remove(string headerName, MailItem mailItem, MelvimexMessageId melvimexMessageId);
    }
}
