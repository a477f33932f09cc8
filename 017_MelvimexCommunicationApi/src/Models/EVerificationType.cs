/*
 * Verification kinds as lowercase strings that differ in case from the member names. None is value
 * 3, not the default; the first member, value 0, is the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EVerificationType
    {
        [EnumMember(Value = "melvimex")]
        Melvimex,
        [EnumMember(Value = "sms")]
        Sms,
        [EnumMember(Value = "password")]
        Password,
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "direct")]
        Direct,
        [EnumMember(Value = "email")]
        Email
    }
}
