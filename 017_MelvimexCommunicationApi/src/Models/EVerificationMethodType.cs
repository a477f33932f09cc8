/*
 * Verification method kinds, fourteen members, each serialized as a string equal to its member
 * name. The numeric values run 0 to 13 in declaration order, so new members belong at the end to
 * keep existing numbers.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EVerificationMethodType
    {
        /// <summary>
        /// This first member is value 0, so it is what an unset field of this type holds.
        /// </summary>
        [EnumMember(Value = "DefaultMelvimex")]
        DefaultMelvimex,
        [EnumMember(Value = "ContactSms")]
        ContactSms,
        [EnumMember(Value = "ContactPassword")]
        ContactPassword,
        [EnumMember(Value = "DefaultSms")]
        DefaultSms,
        [EnumMember(Value = "DefaultPassword")]
        DefaultPassword,
        [EnumMember(Value = "Email")]
        Email,
        [EnumMember(Value = "OrganizationAccessCodeSetup")]
        OrganizationAccessCodeSetup,
        [EnumMember(Value = "OrganizationVerificationSuggestionAccessCode")]
        OrganizationVerificationSuggestionAccessCode,
        [EnumMember(Value = "OrganizationVerificationSuggestionSms")]
        OrganizationVerificationSuggestionSms,
        /// <summary>
        /// The five members ending in DirectDelivery sit together at the end, with values 9 to 13.
        /// </summary>
        [EnumMember(Value = "TlsDirectDelivery")]
        TlsDirectDelivery,
        [EnumMember(Value = "PkixDirectDelivery")]
        PkixDirectDelivery,
        [EnumMember(Value = "DaneDirectDelivery")]
        DaneDirectDelivery,
        [EnumMember(Value = "PaneDirectDelivery")]
        PaneDirectDelivery,
        /// <summary>
        /// The uppercase NTA prefix is kept in both the member name and the wire string.
        /// </summary>
        [EnumMember(Value = "NTADirectDelivery")]
        NTADirectDelivery,
    }
}
