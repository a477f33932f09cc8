/*
 * Plan tiers, serialized as their own names. Basic is 0 and thus the default, and Ultimate is 2.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ESubscriptionPlanType
    {
        [EnumMember(Value = "Basic")]
        Basic,
        [EnumMember(Value = "Professional")]
        Professional,
        [EnumMember(Value = "Ultimate")]
        Ultimate
    }
}
