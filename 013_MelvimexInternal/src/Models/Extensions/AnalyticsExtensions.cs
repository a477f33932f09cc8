using static Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged;
using static Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationContext;
using static Melvimex.Analytics.Models.Com.Melvimex.Client.RecipientContext;
using static Melvimex.Analytics.Models.Com.Melvimex.Client.ZofpDraftContext;
using static Melvimex.Analytics.Models.Com.Melvimex.MelvimexMessageSent;
using Melvimex.Messages;
using ClientViolationLevel = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationContext.EViolationLevel;
using ZofpViolationLevel = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged.EViolationLevel;
using ClientViolationType = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationContext.EViolationType;
using BusinessRuleViolationContext = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationContext;
using ZofpViolationType = Melvimex.Analytics.Models.Com.Melvimex.Client.BusinessRuleViolationChanged.EViolationType;
using RecipientType = Melvimex.Recipients.RecipientType;
using ClientRecipientType = Melvimex.Analytics.Models.Com.Melvimex.Client.RecipientContext.ERecipientType;
using CommunicationViolationLevel = Melvimex.Communication.Api.Models.EViolationLevel;
using CommunicationViolationType = Melvimex.Communication.Api.Models.EViolationType;
using ActionType = Melvimex.Messages.ActionType;

namespace Melvimex.Internal.Models.Extensions
{
    /// <summary>
    /// Maps client-side message, recipient and business-rule values to the enum values used by the
    /// analytics events.
    /// </summary>
    public static class AnalyticsExtensions
    {
        /// <summary>
        /// The flags are checked in a fixed order and the first one set wins: reply-all, then
        /// reply-to-sender, then forward single, then forward all. With none set the draft counts
        /// as NEW_CONVERSATION.
        /// </summary>
        public static EDraftType DetermineDraftType(this IMelvimexMessageConversation conversation)
        {
            if (conversation.IsReplyAllOriginalValue)
            {
                return EDraftType.REPLY_TO_ALL;
            }

            if (conversation.IsReplyToSenderOriginalValue)
            {
                return EDraftType.REPLY_TO_SENDER;
            }

            if (conversation.IsForwardSingleOriginalValue)
            {
                return EDraftType.FORWARD_SINGLE;
            }

            if (conversation.IsForwardAllOriginalValue)
            {
                return EDraftType.FORWARD_ALL;
            }
            
            return EDraftType.NEW_CONVERSATION;
        }
        
        /// <summary>
        /// Returns null unless expiration is explicitly set (true, not null) and a method is given.
        /// Revoke maps to REVOKE and every other method maps to DELETE.
        /// </summary>
        public static EExpirationAction? GetMessageExpirationAction(this ExpirationMethod? expirationMethod, bool? expirationSet)
        {
            return expirationSet == true && expirationMethod.HasValue
                ? expirationMethod == ExpirationMethod.Revoke ? EExpirationAction.REVOKE : EExpirationAction.DELETE
                : null;
        }

        /// <summary>
        /// Blocking is reported as ERROR. Any action type other than Warning or Blocking becomes SUGGESTION.
        /// </summary>
        public static ClientViolationLevel TransformViolationLevelContextClient(this ActionType actionType)
        {
            return actionType switch
            {
                ActionType.Warning => ClientViolationLevel.WARNING,
                ActionType.Blocking => ClientViolationLevel.ERROR,
                _ => ClientViolationLevel.SUGGESTION
            };
        }

        /// <summary>
        /// Any recipient type other than To or CC is reported as BCC.
        /// </summary>
        public static ClientRecipientType TransformRecipientType(this RecipientType recipientType)
        {
            return recipientType switch
            {
                RecipientType.To => ClientRecipientType.TO,
                RecipientType.CC => ClientRecipientType.CC,
                _ => ClientRecipientType.BCC
            };
        }

        /// <summary>
        /// This is the same mapping as the context variant but targets the violation-changed event
        /// enum, so the two must be kept in step.
        /// </summary>
        public static ZofpViolationLevel TransformViolationLevelEventClient(this ActionType actionType)
        {
            return actionType switch
            {
                ActionType.Warning => ZofpViolationLevel.WARNING,
                ActionType.Blocking => ZofpViolationLevel.ERROR,
                _ => ZofpViolationLevel.SUGGESTION
            };
        }
        
        /// <summary>
        /// The communication level Error maps to ERROR. Values other than Warning or Error become
        /// SUGGESTION.
        /// </summary>
        public static ZofpViolationLevel TransformViolationLevelEventClient(this CommunicationViolationLevel violationLevel)
        {
            return violationLevel switch
            {
                CommunicationViolationLevel.Warning => ZofpViolationLevel.WARNING,
                CommunicationViolationLevel.Error => ZofpViolationLevel.ERROR,
                _ => ZofpViolationLevel.SUGGESTION
            };
        }
        
        /// <summary>
        /// Mapped by name; BccRecipients has no counterpart in the event enum and, like any unlisted
        /// value, becomes null (not set).
        /// </summary>
        public static ZofpViolationType? TransformViolationType(this CommunicationViolationType violationType)
        {
            return violationType switch
            {
                CommunicationViolationType.AccessRights => ZofpViolationType.ACCESS_RIGHTS,
                CommunicationViolationType.FilesToRecipients => ZofpViolationType.FILES_TO_RECIPIENTS,
                CommunicationViolationType.Files => ZofpViolationType.FILES,
                CommunicationViolationType.ToRecipients => ZofpViolationType.TO_RECIPIENTS,
                CommunicationViolationType.UnsecuredRecipients => ZofpViolationType.UNSECURED_RECIPIENTS,
                CommunicationViolationType.WithTransport => ZofpViolationType.WITH_TRANSPORT,
                CommunicationViolationType.TrustedRecipients => ZofpViolationType.TRUSTED_RECIPIENTS,
                _ => null
            };
        }
        
        /// <summary>
        /// Null falls through to the default arm and stays null (not set), just like any unlisted value.
        /// </summary>
        public static ClientViolationType? TransformViolationTypeContextClient(this CommunicationViolationType? violationType)
        {
            return violationType switch
            {
                CommunicationViolationType.AccessRights => ClientViolationType.ACCESS_RIGHTS,
                CommunicationViolationType.BccRecipients => ClientViolationType.BCC_RECIPIENTS,
                CommunicationViolationType.FilesToRecipients => ClientViolationType.FILES_TO_RECIPIENTS,
                CommunicationViolationType.Files => ClientViolationType.FILES,
                CommunicationViolationType.ToRecipients => ClientViolationType.TO_RECIPIENTS,
                CommunicationViolationType.UnsecuredRecipients => ClientViolationType.UNSECURED_RECIPIENTS,
                CommunicationViolationType.WithTransport => ClientViolationType.WITH_TRANSPORT,
                CommunicationViolationType.TrustedRecipients => ClientViolationType.TRUSTED_RECIPIENTS,
                _ => null
            };
        }

        public static BusinessRuleViolationContext.EBusinessRuleType TransformBusinessRuleType(this bool isServerSideBusinessRule)
        {
            // Client side business rule check
            if (!isServerSideBusinessRule)
            {
                return BusinessRuleViolationContext.EBusinessRuleType.CLIENT;
            }

            // Server side business rule check
            return BusinessRuleViolationContext.EBusinessRuleType.SERVER;
        }
        
        public static BusinessRuleViolationContext.EViolationStatus TransformHandledStatus(this bool isHandled)
        {
            // User did not handle violation
            if (!isHandled)
            {
                return BusinessRuleViolationContext.EViolationStatus.OPEN;
            }

            // User handled violation (fix or sent anyway)
            return BusinessRuleViolationContext.EViolationStatus.HANDLED;
        }
    }
}
