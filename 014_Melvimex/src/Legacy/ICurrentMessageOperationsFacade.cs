/*
 * Obsolete operations on messages: attaching, detaching and checking a property-changed handler,
 * and validating the decrypted files of incoming messages. Obsolete sits on the interface itself,
 * so every reference to it warns.
 */
using Melvimex.Messages;

namespace Melvimex.Legacy
{
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface ICurrentMessageOperationsFacade
    {
        void ValidateIncomingMessagesDecryptedFiles();

        void AttachPropertyChangedEvent(IMelvimexMessageBase melvimexMessage);

        void DetachPropertyChangedEvent(IMelvimexMessageBase melvimexMessage);

        bool IsEventAttached(IMelvimexMessageBase melvimexMessage);
    }
}
