/*
 * Subscription features, with 32 members, each serialized as a PascalCase string identical to its
 * member name. The type has no Flags attribute and its values run consecutively, so a set of
 * enabled features has to be held as a collection of members, not combined bitwise.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// No values are given, so each member's number is its position, from ApiKey = 0 to
    /// TrustedNetworks = 31. Inserting a feature anywhere but at the end shifts every later number.
    /// </summary>
    public enum ESubscriptionFeature
    {
        [EnumMember(Value = "ApiKey")]
        ApiKey,
        [EnumMember(Value = "AuditLog")]
        AuditLog,
        [EnumMember(Value = "BringYourOwnSupport")]
        BringYourOwnSupport,
        [EnumMember(Value = "BusinessRules")]
        BusinessRules,
        [EnumMember(Value = "ConversationStarters")]
        ConversationStarters,
        [EnumMember(Value = "CustomizeNotificationMessage")]
        CustomizeNotificationMessage,
        [EnumMember(Value = "DomainClaims")]
        DomainClaims,
        [EnumMember(Value = "EmailDnsSettings")]
        EmailDnsSettings,
        [EnumMember(Value = "FreeData")]
        FreeData,
        /// <summary>
        /// The wire string keeps the uppercase acronym, as FreeSMS, not FreeSms.
        /// </summary>
        [EnumMember(Value = "FreeSMS")]
        FreeSMS,
        [EnumMember(Value = "FtpExport")]
        FtpExport,
        [EnumMember(Value = "FunctionalAccounts")]
        FunctionalAccounts,
        [EnumMember(Value = "GuestBranding")]
        GuestBranding,
        [EnumMember(Value = "GoogleWorkspaceSettings")]
        GoogleWorkspaceSettings,
        [EnumMember(Value = "ImplementationPlan")]
        ImplementationPlan,
        [EnumMember(Value = "ImportVerificationSuggestions")]
        ImportVerificationSuggestions,
        [EnumMember(Value = "InternalSecureDirectDelivery")]
        InternalSecureDirectDelivery,
        [EnumMember(Value = "MailSubmission")]
        MailSubmission,
        [EnumMember(Value = "MessageRetentionSettings")]
        MessageRetentionSettings,
        [EnumMember(Value = "OrganizationalUnits")]
        OrganizationalUnits,
        [EnumMember(Value = "OutlookPlugin")]
        OutlookPlugin,
        /// <summary>
        /// This is a separate member with its own string, apart from the one just above it.
        /// </summary>
        [EnumMember(Value = "OutlookPluginSettings")]
        OutlookPluginSettings,
        [EnumMember(Value = "PreNotificationMessage")]
        PreNotificationMessage,
        [EnumMember(Value = "ProofOfDelivery")]
        ProofOfDelivery,
        [EnumMember(Value = "RememberGuestDevices")]
        RememberGuestDevices,
        [EnumMember(Value = "SingleSignOn")]
        SingleSignOn,
        /// <summary>
        /// Written as the all-caps string SLA, the same as the member name.
        /// </summary>
        [EnumMember(Value = "SLA")]
        SLA,
        [EnumMember(Value = "Specials")]
        Specials,
        [EnumMember(Value = "Statistics")]
        Statistics,
        [EnumMember(Value = "SubscriptionManagement")]
        SubscriptionManagement,
        [EnumMember(Value = "SynctoolAndScim")]
        SynctoolAndScim,
        [EnumMember(Value = "TrustedNetworks")]
        TrustedNetworks,
    }
}
