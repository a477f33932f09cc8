/*
 * Caches user property values for each message and property name, with lookup, storing and removal
 * of single entries.
 */
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail;

internal interface IUserPropertyValueCacheProvider
{
    string? Get(MelvimexMessageId melvimexMessageId, string propertyName);
    void Set(MelvimexMessageId melvimexMessageId, string propertyName, string propertyValue);
    void Remove(MelvimexMessageId melvimexMessageId, string propertyName);
}
