using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Defines ELegalDocumentType
    /// </summary>
    public enum ELegalDocumentType
    {
        /// <summary>
        /// Enum TermsAndConditions for value: TermsAndConditions
        /// </summary>
        [EnumMember(Value = "TermsAndConditions")]
        TermsAndConditions = 0,

        /// <summary>
        /// Enum PrivacyStatement for value: PrivacyStatement
        /// </summary>
        [EnumMember(Value = "PrivacyStatement")]
        PrivacyStatement = 1,

        /// <summary>
        /// Enum TermsOfUse for value: TermsOfUse
        /// </summary>
        [EnumMember(Value = "TermsOfUse")]
        TermsOfUse = 2,

        /// <summary>
        /// Enum DataProcessingAgreement for value: DataProcessingAgreement
        /// </summary>
        [EnumMember(Value = "DataProcessingAgreement")]
        DataProcessingAgreement = 3,

        /// <summary>
        /// Enum Pricing for value: Pricing
        /// </summary>
        [EnumMember(Value = "Pricing")]
        Pricing = 4
    }
}
