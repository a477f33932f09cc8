/*
 * Rfc6238Totp is the only one-time-password kind, written as rfc6238_totp, and as value 0 it is
 * also the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EOTPType
    {
        [EnumMember(Value = "rfc6238_totp")]
        Rfc6238Totp
    }
}
