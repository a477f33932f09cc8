/*
 * Groups a log summary with two event lists, "events" and "detailedEvents", each a collection of
 * ConversationLogEvent objects deserialized by Newtonsoft.Json.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>The conversation log events</summary>
    public class ConversationLogEvents 
    {
        [JsonProperty("summary")]
        public ConversationLogSummary Summary { get; set; }

        [JsonProperty("events")]
        public System.Collections.Generic.ICollection<ConversationLogEvent> Events { get; set; }

        [JsonProperty("detailedEvents")]
        public System.Collections.Generic.ICollection<ConversationLogEvent> DetailedEvents { get; set; }

        #region Validators
        public static ValidatorBase Summary_Validator = new ValidatorBase(true);

        /// <summary>
        /// Events_Validator and DetailedEvents_Validator receive the same arguments, so both lists
        /// are held to identical rules.
        /// </summary>
        public static ValidatorArray Events_Validator = new ValidatorArray(null, null, false, true);

        public static ValidatorArray DetailedEvents_Validator = new ValidatorArray(null, null, false, true);
        public bool Validate()
        {
            // Summary is checked first; the lists are checked only if it passes.
            return Summary_Validator.Validate(Summary) && Events_Validator.Validate(Events) && DetailedEvents_Validator.Validate(DetailedEvents);
        }
        #endregion
    }
}
#pragma warning restore 1591
