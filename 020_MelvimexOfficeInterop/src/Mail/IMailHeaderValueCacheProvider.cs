/*
 * Caches mail header values for each message and header name, and allows removing single entries.
 */
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail;

internal interface IMailHeaderValueCacheProvider
{
    string? Get(MelvimexMessageId melvimexMessageId, string headerName);
    void Set(MelvimexMessageId melvimexMessageId, string headerName, string headerValue);
    void Remove(MelvimexMessageId melvimexMessageId, string headerName);
}
