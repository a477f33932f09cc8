/*
 * Declares three draft-message events and three On methods, each taking the draft. The method
 * names match the event names, except that sender changes go through OnSendUsingAccountChanged.
 * Each event carries MelvimexDraftMessageChangeEventArgs.
 */
using System;

namespace Melvimex.Messages
{
    public interface IMelvimexDraftMessageEventPublisher
    {
        event EventHandler<MelvimexDraftMessageChangeEventArgs> CurrentMessageChanged;

        event EventHandler<MelvimexDraftMessageChangeEventArgs> RecipientsChanged;

        event EventHandler<MelvimexDraftMessageChangeEventArgs> SenderChanged;

        void OnCurrentMessageChanged(IMelvimexDraftMessage melvimexDraftMessage);

        void OnRecipientsChanged(IMelvimexDraftMessage melvimexDraftMessage);

        void OnSendUsingAccountChanged(IMelvimexDraftMessage melvimexDraftMessage);
    }
}
