/*
 * One point of a date series: a DateTimeOffset and a double value, read from JSON and checked by
 * two static validators in Validate.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using System;
    using Newtonsoft.Json.Linq;

    /// <summary>Response model for date data</summary>
    public class EntityDateDatum 
    {
        [JsonProperty("date")]
        public DateTimeOffset Date { get; set; }

        /// <summary>
        /// A double, so JSON integers such as 5 and decimals such as 5.25 both deserialize; a
        /// missing "value" stays 0.
        /// </summary>
        [JsonProperty("value")]
        public double Value { get; set; }

        #region Validators
        public static ValidatorBase Date_Validator = new ValidatorBase(true);

        public static ValidatorNumber Value_Validator = new ValidatorNumber(null, null, false, null, false, true);
        public bool Validate()
        {
            return Date_Validator.Validate(Date) && Value_Validator.Validate(Value);
        }
        #endregion
    }
}
#pragma warning restore 1591
