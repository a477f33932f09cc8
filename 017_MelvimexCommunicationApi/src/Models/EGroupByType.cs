/*
 * Grouping types serialized as snake-case strings, such as recipient_type for RecipientType, and
 * numbered 0 to 2.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EGroupByType
    {
        [EnumMember(Value = "recipient_type")]
        RecipientType = 0,
        [EnumMember(Value = "guest_verification")]
        GuestVerification = 1,
        [EnumMember(Value = "preferred_verification")]
        PreferredVerification = 2
    }
}
