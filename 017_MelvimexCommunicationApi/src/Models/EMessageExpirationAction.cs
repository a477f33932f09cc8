/*
 * Actions on message expiration, revoke or delete, serialized lowercase.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EMessageExpirationAction
    {
        [EnumMember(Value = "revoke")]
        Revoke = 0,
        [EnumMember(Value = "delete")]
        Delete = 1
    }
}
