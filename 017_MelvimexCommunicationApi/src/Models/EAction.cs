/*
 * Two actions, revoke and delete, serialized as lowercase strings.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EAction
    {
        [EnumMember(Value = "revoke")]
        Revoke = 0,
        [EnumMember(Value = "delete")]
        Delete = 1
    }
}
