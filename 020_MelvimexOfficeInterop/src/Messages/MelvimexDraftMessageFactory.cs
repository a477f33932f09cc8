#nullable enable
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using System;
using Melvimex;
using Melvimex.Collections;
using Melvimex.Configuration;
using Melvimex.Legacy;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;
using Melvimex.Preferences;

namespace Melvimex.Office.Interop.Messages
{
    /// <summary>
    /// Creates draft messages, caches them by message id, sets the sender address and restores
    /// persisted preferences for drafts that are not new.
    /// </summary>
    internal class MelvimexDraftMessageFactory : MelvimexMessageFactoryBase, IMelvimexDraftMessageFactory
    {
        private readonly ILegacyMelvimexMessageFactory _legacyMelvimexMessageFactory;
        private readonly IMelvimexMessageCacheProvider _melvimexMessageCacheProvider;
        private readonly IPersistentDataStore _persistentDataStore;
        private readonly IPreferencesManager _preferencesManager;
        private readonly IOutlookEmailAddressUtilsFacade _outlookEmailAddressUtilsFacade;
        private readonly IMelvimexDraftMessageEventPublisher _melvimexDraftMessageEventPublisher;
        private readonly ILogger<MelvimexMessageFactory> _logger;

        public MelvimexDraftMessageFactory(
            ILegacyMelvimexMessageFactory legacyMelvimexMessageFactory,
            IMelvimexMessageCacheProvider melvimexMessageCacheProvider,
            IPersistentDataStore persistentDataStore,
            IPreferencesManager preferencesManager,
            IUserPropertyStore userPropertyStore,
            IOutlookEmailAddressUtilsFacade outlookEmailAddressUtilsFacade,
            IMelvimexDraftMessageEventPublisher melvimexDraftMessageEventPublisher,
            ILogger<MelvimexMessageFactory> logger)
            : base(userPropertyStore)
        {
            _legacyMelvimexMessageFactory = legacyMelvimexMessageFactory;
            _melvimexMessageCacheProvider = melvimexMessageCacheProvider;
            _persistentDataStore = persistentDataStore;
            _preferencesManager = preferencesManager;
            _outlookEmailAddressUtilsFacade = outlookEmailAddressUtilsFacade;
            _melvimexDraftMessageEventPublisher = melvimexDraftMessageEventPublisher;
            _logger = logger;
        }

        public IMelvimexDraftMessage? GetOrCreate(MelvimexMessageId? melvimexMessageId, MailItem? mailItem, bool sendWithMelvimex = false)
        {
            // Null items and items that are not drafts give null, so callers must handle a null
            // result.
            if (mailItem == null || !mailItem.IsMailDraft())
            {
                return null;
            }

            // IsNew is read before EnsureMelvimexMessageId may replace the id; a null id counts as
            // not new, so its preferences are looked up.
            var isNewMessage = melvimexMessageId?.IsNew ?? false;
            melvimexMessageId = EnsureMelvimexMessageId(melvimexMessageId, mailItem, false);

            var message = _melvimexMessageCacheProvider.Get(melvimexMessageId) as IMelvimexDraftMessage;
            if (message != null)
            {
                // A cached draft is returned as it is: no sender address, preferences or
                // CurrentMessageChanged event are applied again.
                return message;
            }

            try
            {
                message = _legacyMelvimexMessageFactory.CreateDraft(melvimexMessageId, sendWithMelvimex);

                var sender = _outlookEmailAddressUtilsFacade.GetSMTPAddressOfDraft(mailItem);
                var emailAddress = new EmailAddress(sender);
                // An invalid address is only logged; the message still receives it.
                if (!emailAddress.IsValid)
                {
                    _logger.LogError("Invalid email address: " + sender);
                }

                message.SetEmailAddress(emailAddress, false);

                // Preferences are cleared when the message is sent successfully.
                // However, we need to ensure that preferences are restored properly when reopening a message that failed to send.
                // To achieve this, preferences should first be applied from persistent data (see MelvimexMessageFactory.GetOrCreate).
                if (!isNewMessage)
                {
                    TryApplyPersistedPreferences(message);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
                // Any failure here returns null and nothing is cached, so the next call tries
                // again.
                return null;
            }

            if (message is not null)
            {
                _melvimexMessageCacheProvider.Set(message);

                // We also want to process the 'New message' event, because a message can be in the cache, but not visible to
                // the user, because e.g. 'Close draft reply' menu item (OutlookWindow.CloseOpenedItems) has been used.
                // Since we don't have an explicit 'New message' event, we have to derive this from some configurations
                // the user can't have modified. The CurrentMessageChanged event is published if the ConversationIndex is not set yet.
                if (string.IsNullOrWhiteSpace(mailItem?.ConversationIndex))
                {
                    _melvimexDraftMessageEventPublisher.OnCurrentMessageChanged(message);
                }
            }

            return message;
        }

        private void TryApplyPersistedPreferences(IMelvimexMessageBase message)
        {
            // The "MelvimexPreferences" key must match the one removed in
            // ClearPreferencesFromPersistentData.
            var preferencesJson = _persistentDataStore.GetPropertyValue(message.MelvimexMessageId, "MelvimexPreferences");
            // An empty or whitespace value means nothing was stored, and current preferences are
            // left unchanged.
            if (!string.IsNullOrWhiteSpace(preferencesJson))
            {
                _preferencesManager.ApplyPreferences(message, preferencesJson);
                _logger.LogDebug("Applying MelvimexPreferences from persistent data to message.");
            }
        }

        public void ClearPreferencesFromPersistentData(MelvimexMessageId melvimexMessageId)
        {
            _persistentDataStore.RemoveProperty(melvimexMessageId, "MelvimexPreferences");
            _logger.LogDebug("Clearing MelvimexPreferences from persistent data.");
        }
    }
}
