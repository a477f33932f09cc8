/*
 * Delivery states are carried as snake_case strings; for example, delivery_failed maps to
 * DeliveryFailed.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EStatus
    {
        /// <summary>
        /// Scheduled is value 0, so an unset field of this type reads as Scheduled.
        /// </summary>
        [EnumMember(Value = "scheduled")]
        Scheduled,
        [EnumMember(Value = "sent")]
        Sent,
        [EnumMember(Value = "buffered")]
        Buffered,
        [EnumMember(Value = "delivered")]
        Delivered,
        [EnumMember(Value = "expired")]
        Expired,
        [EnumMember(Value = "delivery_failed")]
        DeliveryFailed,
    }
}
