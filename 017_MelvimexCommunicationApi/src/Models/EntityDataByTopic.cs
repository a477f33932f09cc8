/*
 * Carries statistics for one topic as a topic name, a long "topic" value and a dated series of
 * EntityDateDatum values, and validates those three fields in order.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>Response model for date-based aggregation data for a specific statistics topic</summary>
    public class EntityDataByTopic 
    {
        [JsonProperty("topicName")]
        public string TopicName { get; set; }

        [JsonProperty("topic")]
        public long Topic { get; set; }

        /// <summary>
        /// Dates is an ICollection, so Newtonsoft.Json creates a List&lt;EntityDateDatum&gt; for
        /// it; a null or missing "dates" key leaves it null.
        /// </summary>
        [JsonProperty("dates")]
        public System.Collections.Generic.ICollection<EntityDateDatum> Dates { get; set; }

        #region Validators
        public static ValidatorString TopicName_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorNumber Topic_Validator = new ValidatorNumber(null, null, false, null, false, true);

        public static ValidatorArray Dates_Validator = new ValidatorArray(null, null, false, true);
        public bool Validate()
        {
            return TopicName_Validator.Validate(TopicName) && Topic_Validator.Validate(Topic) && Dates_Validator.Validate(Dates);
        }
        #endregion
    }
}
#pragma warning restore 1591
