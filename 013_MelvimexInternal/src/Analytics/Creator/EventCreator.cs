using System;
using System.Linq;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Communication.Api.Models;
using Melvimex.Core.Config;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Extensions;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.Recipients;

namespace Melvimex.Internal.Analytics.Creator
{
    public static class EventCreator
    {
        /// <summary>
        ///     Creates a new BusinessRuleViolationChanged event.
        /// </summary>
        /// <param name="isBlocking">If the violation is the the drafts blocking behavior.</param>
        /// <param name="businessRuleId">The id of the business rule.</param>
        /// <param name="businessRuleType">The type of the business rule.</param>
        /// <param name="actionType">The action type that determines the violation level.</param>
        /// <param name="changeType">The type the change made.</param>
        /// <param name="violationType">The violation type that trigger the rule.</param>
        /// <returns>A new BusinessRuleViolationChanged event.</returns>
        public static BusinessRuleViolationChanged CreateBusinessRuleViolationChangedEvent(bool isBlocking, string businessRuleId, BusinessRuleViolationChanged.EBusinessRuleType businessRuleType, ActionType actionType, BusinessRuleViolationChanged.EViolationChangeType changeType, EViolationType? violationType = null)
        {
            return new BusinessRuleViolationChanged
            {
                Blocking = isBlocking,
                BusinessRuleId = businessRuleId,
                BusinessRuleType = businessRuleType,
                ViolationLevel = actionType.TransformViolationLevelEventClient(),
                ViolationChangeType = changeType,
                ViolationType = violationType?.TransformViolationType()

            };
        }

        /// <summary>
        /// Creates a new BusinessRuleViolationChanged event.
        /// </summary>
        /// <param name="isBlocking">If the violation is the the drafts blocking behavior.</param>
        /// <param name="businessRuleId">The id of the business rule.</param>
        /// <param name="businessRuleType">The type of the business rule.</param>
        /// <param name="violationLevel">The violation level that triggers the rule.</param>
        /// <param name="changeType">The type the change made.</param>
        /// <param name="violationType">The violation type that trigger the rule.</param>
        /// <returns>A new BusinessRuleViolationChanged event.</returns>
        public static BusinessRuleViolationChanged CreateBusinessRuleViolationChangedEvent(bool isBlocking, string businessRuleId, BusinessRuleViolationChanged.EBusinessRuleType businessRuleType, EViolationLevel violationLevel, BusinessRuleViolationChanged.EViolationChangeType changeType, EViolationType violationType)
        {
            return new BusinessRuleViolationChanged
            {
                Blocking = isBlocking,
                BusinessRuleId = businessRuleId,
                BusinessRuleType = businessRuleType,
                ViolationChangeType = changeType,
                ViolationLevel = violationLevel.TransformViolationLevelEventClient(),
                ViolationType = violationType.TransformViolationType()
            };
        }

        /// <summary>
        ///     Creates a new NonMelvimexMessageSent event.
        /// </summary>
        /// <param name="melvimexMessage">Message that was sent</param>
        /// <returns>A new NonMelvimexMessageSent event.</returns>
        public static NonMelvimexMessageSent CreateNonMelvimexMessageSentEvent(IMelvimexMessageOutlookEmail melvimexMessage)
        {
            return new NonMelvimexMessageSent
            {
                SenderUuid = melvimexMessage?.Account?.AccountId,
                AttachmentsCount = melvimexMessage?.MessageFiles?.Files?.Count ?? 0,
                RecipientsCount = melvimexMessage?.Recipients?.Recipients?.Where(r => r.Contact?.EmailAddress?.Canonical.ToLower() != melvimexMessage?.Account?.EmailAddress?.Canonical.ToLower())?.Count() ?? 0
            };
        }

        /// <summary>
        /// Carries only whether secure send is switched on.
        /// </summary>
        public static SecureSendChanged CreateSecureSendChangedEvent(bool isSendWithMelvimex)
        {
            return new SecureSendChanged
            {
                SecureSendEnabled = isSendWithMelvimex
            };
        }

        /// <summary>
        ///     Creates a new SentWithMelvimex event.
        /// </summary>
        /// <param name="message">The current message.</param>
        /// <param name="conversationId">The conversation id used when the message has no incoming conversation.</param>
        /// <returns>A new SentWithMelvimex event.</returns>
        public static MelvimexMessageSent CreateSentWithMelvimexEvent(IMelvimexMessageOutlookEmail message, string conversationId)
        {
            // Falls back to the supplied conversation id only when there is no incoming message
            // conversation.
            return new MelvimexMessageSent
            {
                SenderUuid = message?.Account?.AccountId,
                ConversationUuid = message?.Conversation?.IncomingMessage?.Conversation?.ConversationId ?? conversationId,
                MessageIndex = (message?.Conversation?.IncomingMessage?.Conversation?.Messages?.Count() + 1) ?? 1,
                MessageId = default(int?),
                AttachmentsCount = message?.MessageFiles?.Files?.Count() ?? 0,
                ExpirationAction = message?.Expiration?.ExpirationMethod.GetMessageExpirationAction(message?.Expiration?.ExpirationSet),
                ExpiresAt = (message?.Expiration?.ExpirationSet ?? false) ? TempTruncateMilliSeconds(message?.Conversation?.CreateDateOffset(message.Expiration.TimeValue, message?.Expiration?.TimeConstruct)?.UtcDateTime.ToString("o")) : null,
                Medium = SystemConfigurationFacade.CurrentValue.EnableMailAssistedSubmission ? MelvimexMessageSent.EMedium.SMTP : MelvimexMessageSent.EMedium.API,
                RecipientsCount = message?.Recipients?.Recipients?.Where(r => r.Contact?.EmailAddress?.Canonical.ToLower() != message?.Account?.EmailAddress?.Canonical.ToLower())?.Count() ?? 0
            };
        }

        /// <summary>
        /// Works on the round-trip "o" format, where the text after the last dot is seven fraction
        /// digits then Z, so "...:05.1234567Z" becomes "...:05.12Z".
        /// </summary>
        private static string TempTruncateMilliSeconds(string dateIso8601)
        {
            var dateOutputEventArgs = dateIso8601.Split('.').LastOrDefault();

            // A null input throws at Split before this check; an input with no dot or with a short
            // tail after the last dot gives an empty string instead of a date.
            if (string.IsNullOrWhiteSpace(dateOutputEventArgs) || dateOutputEventArgs.Length <= 3)
            {
                return string.Empty;
            }

            var replaceValueToRemoveMillisec = dateOutputEventArgs.Substring(0, 2) + "Z";
            // Replace changes every occurrence of the fraction text, not only the last one.
            return dateIso8601.Replace(dateOutputEventArgs, replaceValueToRemoveMillisec);
        }
    }
}
