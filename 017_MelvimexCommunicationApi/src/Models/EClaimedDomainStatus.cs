/*
 * Claimed domain statuses, serialized as lowercase strings and numbered alphabetically from
 * Available 0 to Verifying 3.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EClaimedDomainStatus
    {
        [EnumMember(Value = "available")]
        Available = 0,
        [EnumMember(Value = "claimed")]
        Claimed = 1,
        [EnumMember(Value = "taken")]
        Taken = 2,
        [EnumMember(Value = "verifying")]
        Verifying = 3
    }
}
