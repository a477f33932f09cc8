/*
 * Pairs a text label with a numeric value for JSON, and Validate checks the label as a string and
 * the value as a number.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntityLabelValuePair
    {
        [JsonProperty("label")]
        public string Label {get; set;}

        /// <summary>
        /// This is a double, so an absent "value" reads as 0 rather than null, and 2.5 stays 2.5.
        /// </summary>
        [JsonProperty("value")]
        public double Value {get; set;}

        public static ValidatorString Label_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorNumber Value_Validator = new ValidatorNumber(null, null, false, null, false, true);

        public bool Validate()
        {
            return Label_Validator.Validate(this.Label)
                && Value_Validator.Validate(Value);
        }
    }
}
