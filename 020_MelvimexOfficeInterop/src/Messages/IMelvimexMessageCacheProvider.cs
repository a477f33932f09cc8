/*
 * Stores message objects and retrieves them again by message ID.
 */
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages;

internal interface IMelvimexMessageCacheProvider
{
    IMelvimexMessageBase Get(MelvimexMessageId melvimexMessageId);
    void Set(IMelvimexMessageBase message);
}
