/*
 * Phone number categories. The wire strings are uppercase with underscores, but the member names
 * drop the underscores, so FIXED_LINE maps to FIXEDLINE and FIXED_LINE_OR_MOBILE maps to
 * FIXEDLINEORMOBILE.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EPhoneNumberType
    {
        [EnumMember(Value = "FIXED_LINE")]
        FIXEDLINE,
        [EnumMember(Value = "FIXED_LINE_OR_MOBILE")]
        FIXEDLINEORMOBILE,
        [EnumMember(Value = "MOBILE")]
        MOBILE,
        [EnumMember(Value = "PAGER")]
        PAGER,
        [EnumMember(Value = "PERSONAL_NUMBER")]
        PERSONALNUMBER,
        [EnumMember(Value = "PREMIUM_RATE")]
        PREMIUMRATE,
        [EnumMember(Value = "SHARED_COST")]
        SHAREDCOST,
        [EnumMember(Value = "TOLL_FREE")]
        TOLLFREE,
        [EnumMember(Value = "UAN")]
        UAN,
        /// <summary>
        /// UNKNOWN is value 10, not the default. An unset value of this type is FIXEDLINE, value 0.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN,
        [EnumMember(Value = "VOICEMAIL")]
        VOICEMAIL,
        [EnumMember(Value = "VOIP")]
        VOIP
    }
}
