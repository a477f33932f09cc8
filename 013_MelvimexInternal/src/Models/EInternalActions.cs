/*
 * Action kinds whose Description keys all begin with direct:, which sets them apart from the
 * recipients:, attachments: and notready keys in EExternalActions. Code that needs a key has to
 * read the attribute, because a key does not always match the member name.
 */
using System.ComponentModel;

namespace Melvimex.Internal.Models
{
    internal enum EInternalActions
    {
        [Description("direct:missingSecurity")]
        MissingSecurity,

        /// <summary>
        /// The member is spelled RequirededRecipients and its key requieredRecipients; a lookup by
        /// member name uses the first spelling and a lookup by key uses the second.
        /// </summary>
        [Description("direct:requieredRecipients")]
        RequirededRecipients,

        [Description("direct:suspendedRecipients")]
        SuspendedRecipients,

        [Description("direct:bccinSecureMessage")]
        BccinSecureMessage,

        [Description("direct:htmlFormat")]
        HtmlFormat,

        [Description ("direct:autoResolve")]
        AutoResolve,

        [Description("direct:autoFilledRecipient")]
        AutoFilledRecipient,

        /// <summary>
        /// TooRecipientsResolved carries direct:TooManyResolved, the only key in this enum with a
        /// capital letter right after the prefix.
        /// </summary>
        [Description("direct:TooManyResolved")]
        TooRecipientsResolved,

        [Description("direct:changedReplySubject")]
        ChangedReplySubject,

        [Description("direct:invalidEmailAddress")]
        InvalidEmailAddress,

        [Description("direct:incompleteScheduledExpiration")]
        IncompleteScheduledExpiration,

        [Description("direct:invalidForwardEmail")]
        InvalidForwardEmail,

        [Description("direct:bccWhenForwarding")]
        BCCWhenForwarding,

        [Description("direct:onlyBCCRecipients")]
        OnlyBCCRecipients,

        [Description("direct:deferredDeliveryTimeSet")]
        DeferredDeliveryTimeSet,

        [Description("direct:forwardQuoteIncludedInForward")]
        ForwardQuoteIncludedInForward,

        [Description("direct:bccinSecureSignMessage")]
        BccinSecureSignMessage,

        [Description("direct:signDocumentsNotPrepared")]
        SignDocumentsNotPrepared,
    }
}
