/*
 * Reports a scheduled expiration as an action and a time. Both are written to JSON even at their
 * default values, and Validate checks both in order.
 */
namespace Melvimex.Communication.Api.Models
{
    using System;
    using Newtonsoft.Json;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Response containing information about scheduled expiration
    /// </summary>
    public class ScheduledExpirationResponse
    {
        // Action
        /// <summary>Gets or sets ScheduledExpirationResponse.Action</summary>
        [ JsonProperty("action") ]
        [ JsonConverter(typeof(TolerantStringEnumConverter)) ]
        public EMessageExpirationAction Action { get; set; }
        public static ValidatorBase Action_Validator = new ValidatorBase(
        true
        );
        
        // ExpiresAt
        /// <summary>Gets or sets ScheduledExpirationResponse.ExpiresAt</summary>
        [ JsonProperty("expiresAt") ]
        public DateTimeOffset ExpiresAt { get; set; }
        /// <summary>
        /// ExpiresAt is a non-nullable DateTimeOffset, so a body without "expiresAt" deserializes
        /// to the default DateTimeOffset value rather than null.
        /// </summary>
        public static ValidatorBase ExpiresAt_Validator = new ValidatorBase(
        true
        );


        // Validate
        /// <summary>
        /// ScheduledExpirationResponseの検証
        /// </summary>
        public bool Validate()
        {
            // If the Action validator returns false, ExpiresAt is never checked.
            return true
                && Action_Validator.Validate(Action)
                && ExpiresAt_Validator.Validate(ExpiresAt)
                ;
        }
    }
}
