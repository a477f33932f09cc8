/*
 * Holds one conversation log event, made of an id, an event name and a timestamp, and validates
 * the three in order with short-circuiting &&.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using System;
    using Newtonsoft.Json.Linq;

    /// <summary>The event information for a conversation</summary>
    public class ConversationLogEvent 
    {
        /// <summary>The id of the event</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>The name of the event</summary>
        [JsonProperty("event")]
        public string Event { get; set; }

        /// <summary>The timestamp of the event</summary>
        [JsonProperty("timestamp")]
        public DateTimeOffset Timestamp { get; set; }

        #region Validators
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Event_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Timestamp is a value type, so a missing "timestamp" key leaves DateTimeOffset's default
        /// rather than null when it reaches this validator.
        /// </summary>
        public static ValidatorBase Timestamp_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            // Returns false at the first rejected property; the later validators are not run.
            return Id_Validator.Validate(Id) && Event_Validator.Validate(Event) && Timestamp_Validator.Validate(Timestamp);
        }
        #endregion
    }
}
#pragma warning restore 1591
