/*
 * Request body for the business rule PUT: blocking, enabled and violationLevel, serialized under
 * those JSON keys. RuleByIdResourceType.Put calls Validate only when the client has an
 * OnValidationError handler.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById
{
    public class PutRequestParameter
    {
        #region class PutRequestParameter

        /// <summary>
        /// As plain bools, Blocking and Enabled are always serialized, as false when never set.
        /// </summary>
        [JsonProperty("blocking")]
        public bool Blocking { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("violationLevel"), JsonConverter(typeof(TolerantStringEnumConverter))]
        public EViolationLevel ViolationLevel { get; set; }

        #endregion // class PutRequestParameter


        #region Validation



        public static ValidatorBase Blocking_Validator = new ValidatorBase(true);
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        public static ValidatorBase ViolationLevel_Validator = new ValidatorBase(true);

        public bool Validate()
        {
            // The checks stop at the first failure; the trailing true leaves the result unchanged.
            return
            Blocking_Validator.Validate(Blocking) &&
            Enabled_Validator.Validate(Enabled) &&
            ViolationLevel_Validator.Validate(ViolationLevel) &&
            true;
        }


        #endregion
    }
}
