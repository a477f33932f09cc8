/*
 * Factor kinds; the rfc6238_totp string keeps its underscore, while the member name Rfc6238Totp
 * drops it.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EFactorType
    {
        [EnumMember(Value = "sms")]
        Sms = 0,
        [EnumMember(Value = "rfc6238_totp")]
        Rfc6238Totp = 1,
        [EnumMember(Value = "u2f")]
        U2f = 2,
        [EnumMember(Value = "email")]
        Email = 3
    }
}
