/*
 * User status values are written as lowercase strings. Invited is 0, so an unset field of this
 * type holds Invited.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ESpecialUserStatusType
    {
        [EnumMember(Value = "invited")]
        Invited,
        [EnumMember(Value = "active")]
        Active,
        [EnumMember(Value = "deleted")]
        Deleted,
        [EnumMember(Value = "unsubscribed")]
        Unsubscribed,
    }
}
