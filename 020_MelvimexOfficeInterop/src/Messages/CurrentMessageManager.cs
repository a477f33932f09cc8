/*
 * Tracks the single current message, which lives in shared application state rather than in this
 * class. Set replaces it. Before the swap, the old message is handled in one of two ways. A
 * Melvimex message with an account has its decrypted files validated, and any other message has
 * its property-changed handler detached. The new message then gets a handler attached.
 * DeleteMessage clears the current message when it matches and always drops the message's
 * persisted preferences through the draft factory. GetDraftMessage hands drafts off to that same
 * factory.
 */
#nullable enable
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using Melvimex;
using Melvimex.Configuration;
using Melvimex.Legacy;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Messages
{
    internal class CurrentMessageManager : ICurrentMessageManager
    {
        private readonly IMelvimexDraftMessageFactory _messageFactory;
        private readonly ICurrentMessageOperationsFacade _currentMessageOperationsFacade;
        private readonly IApplicationState _applicationState;
        private readonly ILogger<CurrentMessageManager> _logger;

        public CurrentMessageManager(
            IMelvimexDraftMessageFactory messageFactory,
            ICurrentMessageOperationsFacade currentMessageOperationsFacade,
            IApplicationState applicationState,
            ILogger<CurrentMessageManager> logger)
        {
            _messageFactory = messageFactory;
            _currentMessageOperationsFacade = currentMessageOperationsFacade;
            _applicationState = applicationState;
            _logger = logger;
        }

        public IMelvimexMessageBase Get()
        {
            return _applicationState.Value.CurrentMessage;
        }

        /// <summary>
        /// This returns false when there is no current message, no id, or no mail entry id.
        /// Otherwise the entry ids are compared ignoring case.
        /// </summary>
        public bool IsCurrentMessage(string mailEntryId)
        {
            return (_applicationState.Value.CurrentMessage?.MelvimexMessageId?.HasMailEntryId() == true &&
                _applicationState.Value.CurrentMessage.MelvimexMessageId.MailEntryId.Equals(mailEntryId, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsCurrentMessage(MelvimexMessageId melvimexMessageId)
        {
            // Matching rests on MelvimexMessageId.Equals. The result is false when there is no
            // current message or it has no id.
            return _applicationState.Value.CurrentMessage?.MelvimexMessageId != null && _applicationState.Value.CurrentMessage.MelvimexMessageId.Equals(melvimexMessageId);
        }

        public IMelvimexDraftMessage GetDraftMessage(MelvimexMessageId melvimexMessageId, MailItem mailItem, bool sendWithMelvimex = false)
        {
            return _messageFactory.GetOrCreate(melvimexMessageId, mailItem, sendWithMelvimex);
        }

        public void Set(IMelvimexMessageBase melvimexMessage)
        {
            // Passing the message that is already current returns here, so the leave and attach
            // steps are not run again for it.
            if (EqualsCurrentMessage(melvimexMessage))
            {
                return;
            }

            if (_applicationState.Value.CurrentMessage is not null)
            {
                // A Melvimex message has its decrypted files validated instead of being detached;
                // without an account it is only logged.
                if (_applicationState.Value.CurrentMessage is IMelvimexMessage msg && msg.IsMelvimexMessage)
                {
                    if (msg.GetAccount() is null)
                    {
                        _logger.LogWarning($"Cannot get the account for Melvimex message (Id:'{msg.MelvimexMessageId?.MessageId}').");
                    }
                    else
                    {
                        // Decrypted file paths should be validated before switching the current message,
                        // because public properties will contain information from the decrypted file,
                        // it possible that the decrypted file is from a different message.
                        _currentMessageOperationsFacade.ValidateIncomingMessagesDecryptedFiles();
                    }
                }
                else
                {
                    _currentMessageOperationsFacade.DetachPropertyChangedEvent(_applicationState.Value.CurrentMessage);
                }
            }

            // The new value, which may be null, is stored first. A handler is attached only when
            // that value is non-null, so Set(null) simply clears the current message.
            if ((_applicationState.Value.CurrentMessage = melvimexMessage) != null)
            {
                _currentMessageOperationsFacade.AttachPropertyChangedEvent(_applicationState.Value.CurrentMessage);
            }
        }

        public void DeleteMessage(IMelvimexMessageBase? melvimexMessage)
        {
            if (melvimexMessage is not null)
            {
                if (EqualsCurrentMessage(melvimexMessage))
                {
                    // Going through Set applies the same leave handling to the outgoing message
                    // before the current message becomes null.
                    Set(null);
                }

                // Preferences are removed whether or not the message was current.
                _messageFactory.ClearPreferencesFromPersistentData(melvimexMessage.MelvimexMessageId);
            }
        }

        public void DeleteCurrentMessage()
        {
            // With no current message this passes null, and DeleteMessage does nothing.
            DeleteMessage(_applicationState.Value.CurrentMessage);
        }

        private bool EqualsCurrentMessage(IMelvimexMessageBase? message)
        {
            var message1 = _applicationState.Value.CurrentMessage;
            // The default comparer treats two nulls as equal, so calling Set(null) with nothing
            // current returns at once.
            return System.Collections.Generic.EqualityComparer<IMelvimexMessageBase>.Default.Equals(message1, message);
        }
    }
}
