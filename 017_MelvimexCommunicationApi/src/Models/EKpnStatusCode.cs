/*
 * Status codes whose wire strings keep the capitalized member names exactly, from Delivered 0 to
 * Expired 5, in a non-alphabetical order.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EKpnStatusCode
    {
        [EnumMember(Value = "Delivered")]
        Delivered = 0,
        [EnumMember(Value = "Queued")]
        Queued = 1,
        [EnumMember(Value = "Accepted")]
        Accepted = 2,
        [EnumMember(Value = "Failed")]
        Failed = 3,
        [EnumMember(Value = "Rejected")]
        Rejected = 4,
        [EnumMember(Value = "Expired")]
        Expired = 5
    }
}
