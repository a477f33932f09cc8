/*
 * A JSON model of a subscription with a title, start and end dates and a payment, all held as
 * strings and all left out of the output when null.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// Subscription
    /// </summary>
    public class Subscription  {
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title {get; set;}

        [JsonProperty("startDate", NullValueHandling = NullValueHandling.Ignore)]
        public string StartDate {get; set;}

        [JsonProperty("endDate", NullValueHandling = NullValueHandling.Ignore)]
        public string EndDate {get; set;}

        [JsonProperty("payment", NullValueHandling = NullValueHandling.Ignore)]
        public string Payment {get; set;}


        /// <summary>
        /// Each validator here is built with false as its last argument, the same value used in
        /// these models for properties that are omitted from JSON when null.
        /// </summary>
        public static ValidatorString Title_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString StartDate_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString EndDate_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString Payment_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Returns true for every instance, including one whose four properties are all null.
        /// </summary>
        public bool Validate() {
            return true;
        }

    }
}
