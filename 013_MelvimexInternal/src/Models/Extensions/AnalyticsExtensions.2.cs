/*
 * Converts message, recipient and business-rule values into the enum values used by analytics
 * event models. Most methods end in a fallback value, such as Regular, Bcc, Undefined or null, for
 * inputs they don't list, so unlisted input values map there instead of throwing.
 */
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Messages;

namespace Melvimex.Internal.Models.Extensions
{
    public static class AnalyticsExtensions
    {
        /// <summary>
        /// Flags are checked in a fixed order and the first true one wins. A conversation with both
        /// IsReplyAllOriginalValue and IsForwardSingleOriginalValue set is reported as ReplyAll,
        /// and one with no flag set is reported as Regular.
        /// </summary>
        public static ZofpDraftContext.EDraftType DetermineDraftType(this IMelvimexMessageConversation conversation)
        {
            if (conversation.IsReplyAllOriginalValue) return ZofpDraftContext.EDraftType.ReplyAll;
            if (conversation.IsReplyToSenderOriginalValue) return ZofpDraftContext.EDraftType.ReplySender;
            if (conversation.IsForwardSingleOriginalValue) return ZofpDraftContext.EDraftType.ForwardSingle;
            return conversation.IsForwardAllOriginalValue ? ZofpDraftContext.EDraftType.ForwardAll : ZofpDraftContext.EDraftType.Regular;
        }
        /// <summary>
        /// Returns null unless expirationSet is true and a method is given; Offline maps to
        /// ExpireOffline and every other method value to ExpireOnline.
        /// </summary>
        public static MelvimexMessageSent.EExpirationAction? GetMessageExpirationAction(this ExpirationMethod? expirationMethod, bool? expirationSet)
        {
            if (expirationSet == true && expirationMethod != null)
            {
                return expirationMethod == ExpirationMethod.Offline ? MelvimexMessageSent.EExpirationAction.ExpireOffline : MelvimexMessageSent.EExpirationAction.ExpireOnline;
            }

            return null;
        }        
        /// <summary>
        /// A true value maps to Server and false maps to App.
        /// </summary>
        public static BusinessRuleViolationContext.EBusinessRuleType TransformBusinessRuleType(
            this bool isServerSideBusinessRule)
        {
            return isServerSideBusinessRule
                ? BusinessRuleViolationContext.EBusinessRuleType.Server
                : BusinessRuleViolationContext.EBusinessRuleType.App;
        }

        /// <summary>
        /// A violation that was not handled is reported as Canceled.
        /// </summary>
        public static BusinessRuleViolationContext.EViolationStatus TransformHandledStatus(
            this bool isHandled)
        {
            return isHandled
                ? BusinessRuleViolationContext.EViolationStatus.Handled
                : BusinessRuleViolationContext.EViolationStatus.Canceled;
        }

        /// <summary>
        /// Only To and CC are matched; every other recipient type, including any value added later,
        /// is reported as Bcc.
        /// </summary>
        public static RecipientContext.ERecipientType TransformRecipientType(
            this Melvimex.Recipients.RecipientType recipientType)
        {
            switch (recipientType)
            {
                case Melvimex.Recipients.RecipientType.To:
                    return RecipientContext.ERecipientType.To;
                case Melvimex.Recipients.RecipientType.CC:
                    return RecipientContext.ERecipientType.Cc;
                default: return RecipientContext.ERecipientType.Bcc;
            }
        }

        /// <summary>
        /// Blocking becomes Error and Warning stays Warning in the context model's level enum; any
        /// other action type becomes Undefined.
        /// </summary>
        public static BusinessRuleViolationContext.EViolationLevel TransformViolationLevelContextClient(
            this ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.Blocking: return BusinessRuleViolationContext.EViolationLevel.Error;
                case ActionType.Warning: return BusinessRuleViolationContext.EViolationLevel.Warning;
                default: return BusinessRuleViolationContext.EViolationLevel.Undefined;
            }
        }

        /// <summary>
        /// Performs the same mapping into the event model's separate EViolationLevel type, which is
        /// a distinct enum from the context one.
        /// </summary>
        public static BusinessRuleViolationChanged.EViolationLevel TransformViolationLevelEventClient(
            this ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.Blocking: return BusinessRuleViolationChanged.EViolationLevel.Error;
                case ActionType.Warning: return BusinessRuleViolationChanged.EViolationLevel.Warning;
                default: return BusinessRuleViolationChanged.EViolationLevel.Undefined;
            }
        }

        /// <summary>
        /// Overload for the API's violation level: Error and Warning carry across by name, and
        /// anything else becomes Undefined.
        /// </summary>
        public static BusinessRuleViolationChanged.EViolationLevel TransformViolationLevelEventClient(
            this Melvimex.Communication.Api.Models.EViolationLevel violationLevel)
        {
            switch (violationLevel)
            {
                case Melvimex.Communication.Api.Models.EViolationLevel.Error: return BusinessRuleViolationChanged.EViolationLevel.Error;
                case Melvimex.Communication.Api.Models.EViolationLevel.Warning: return BusinessRuleViolationChanged.EViolationLevel.Warning;
                default: return BusinessRuleViolationChanged.EViolationLevel.Undefined;
            }
        }
        
        /// <summary>
        /// Several names differ between the API and event enums; for example, RecipientsCount
        /// becomes RecipientCount and MessageWillExpire becomes MessageExpired. Unlisted API types
        /// become Undefined.
        /// </summary>
        public static BusinessRuleViolationChanged.EViolationType TransformViolationType(
            this Melvimex.Communication.Api.Models.EViolationType violationType)
        {
            switch (violationType)
            {
                case Melvimex.Communication.Api.Models.EViolationType.RecipientsCount:
                    return BusinessRuleViolationChanged.EViolationType.RecipientCount;
                case Melvimex.Communication.Api.Models.EViolationType.RecipientEmailDomain:
                    return BusinessRuleViolationChanged.EViolationType.RecipientDomain;
                case Melvimex.Communication.Api.Models.EViolationType.RecipientIsInternal:
                    return BusinessRuleViolationChanged.EViolationType.RecipientInternal;
                case Melvimex.Communication.Api.Models.EViolationType.MessageWillExpire:
                    return BusinessRuleViolationChanged.EViolationType.MessageExpired;
                case Melvimex.Communication.Api.Models.EViolationType.RecipientProofOfIdentityMethod:
                    return BusinessRuleViolationChanged.EViolationType.ProofOfIdentity;
                case Melvimex.Communication.Api.Models.EViolationType.AllowedFileExtensionsInvalid:
                    return BusinessRuleViolationChanged.EViolationType.AllowedFileExtensions;
                default:
                    return BusinessRuleViolationChanged.EViolationType.Undefined;
            }
        }

        /// <summary>
        /// Nullable variant that targets the context model; null and unlisted values both end at
        /// Undefined.
        /// </summary>
        public static BusinessRuleViolationContext.EViolationType TransformViolationTypeContextClient(
            this Melvimex.Communication.Api.Models.EViolationType? violationType)
        {
            // The switch has no default branch, so unmatched values leave it and reach the final
            // return.
            if (violationType != null)
                switch (violationType.Value)
                {
                    case Melvimex.Communication.Api.Models.EViolationType.RecipientsCount:
                        return BusinessRuleViolationContext.EViolationType.RecipientCount;
                    case Melvimex.Communication.Api.Models.EViolationType.RecipientEmailDomain:
                        return BusinessRuleViolationContext.EViolationType.RecipientDomain;
                    case Melvimex.Communication.Api.Models.EViolationType.RecipientIsInternal:
                        return BusinessRuleViolationContext.EViolationType.RecipientInternal;
                    case Melvimex.Communication.Api.Models.EViolationType.MessageWillExpire:
                        return BusinessRuleViolationContext.EViolationType.MessageExpired;
                    case Melvimex.Communication.Api.Models.EViolationType.RecipientProofOfIdentityMethod:
                        return BusinessRuleViolationContext.EViolationType.ProofOfIdentity;
                    case Melvimex.Communication.Api.Models.EViolationType.AllowedFileExtensionsInvalid:
                        return BusinessRuleViolationContext.EViolationType.AllowedFileExtensions;
                }

            return BusinessRuleViolationContext.EViolationType.Undefined;
        }        
    }
}
