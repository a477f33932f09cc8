/*
 * Describes one entry of a percentage breakdown: a quantity, its percentage, a name and a long id,
 * each with a static validator that Validate runs in field order.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>Response model for percentage data</summary>
    public class EntityPercentageDatum 
    {
        [JsonProperty("quantity")]
        public double Quantity { get; set; }

        [JsonProperty("percentage")]
        public double Percentage { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        #region Validators
        /// <summary>
        /// Quantity, Percentage and Id share the same ValidatorNumber arguments, so one rule covers
        /// all three, although two are doubles and one is a long.
        /// </summary>
        public static ValidatorNumber Quantity_Validator = new ValidatorNumber(null, null, false, null, false, true);

        public static ValidatorNumber Percentage_Validator = new ValidatorNumber(null, null, false, null, false, true);

        public static ValidatorString Name_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorNumber Id_Validator = new ValidatorNumber(null, null, false, null, false, true);
        public bool Validate()
        {
            return Quantity_Validator.Validate(Quantity) && Percentage_Validator.Validate(Percentage) && Name_Validator.Validate(Name) && Id_Validator.Validate(Id);
        }
        #endregion
    }
}
#pragma warning restore 1591
