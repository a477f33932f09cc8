/*
 * Invite statuses serialized as lowercase strings, Pending being 0 and Revoked, Rejected, Accepted
 * and Expired 1 to 4.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EAccountInviteStatus
    {
        [EnumMember(Value = "pending")]
        Pending = 0,
        [EnumMember(Value = "revoked")]
        Revoked = 1,
        [EnumMember(Value = "rejected")]
        Rejected = 2,
        [EnumMember(Value = "accepted")]
        Accepted = 3,
        [EnumMember(Value = "expired")]
        Expired = 4
    }
}
