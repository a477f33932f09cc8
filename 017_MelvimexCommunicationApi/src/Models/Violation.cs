/*
 * Describes one business rule violation read from or written as JSON with camel-case names. The
 * three enum fields use TolerantStringEnumConverter, so an unrecognized string becomes the enum's
 * first declared value instead of failing the whole read. File and recipient lists are omitted
 * from output when null. Validate applies the static validators to the scalar and enum fields and
 * returns false at the first failure.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Models
{
    public class Violation
    {
        #region "All Values"
        /// <summary>
        /// Violation ID
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// Unique identifier of the business rule
        /// </summary>
        [JsonProperty(PropertyName = "businessRuleId")]
        public string BusinessRuleId { get; set; }
        /// <summary>
        /// Business rule violations can have different priorities
        /// </summary>
        [JsonProperty(PropertyName = "violationLevel")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EViolationLevel ViolationLevel { get; set; }
        /// <summary>
        /// The files that violate the business rule
        /// </summary>
        [JsonProperty(PropertyName = "files", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Files { get; set; }
        /// <summary>
        /// The recipients that violate the business rule
        /// </summary>
        [JsonProperty(PropertyName = "recipients", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<string> Recipients { get; set; }
        /// <summary>
        /// Indicates whether the business rules is a show-stopper
        /// </summary>
        [JsonProperty(PropertyName = "showStopper")]
        public bool ShowStopper { get; set; }
        /// <summary>
        /// Different subjects that can violate a business rule
        /// </summary>
        [JsonProperty(PropertyName = "violationType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EViolationType ViolationType { get; set; }
        /// <summary>
        /// Description of the violation
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        /// <summary>
        /// Category of the violation
        /// </summary>
        [JsonProperty(PropertyName = "violationCategory")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EViolationCategory ViolationCategory { get; set; }
        #endregion //All Values
        #region "Validation"
        /// <summary>
        /// No step or bounds are set, so any Id passes.
        /// </summary>
        public static ValidatorNumber Id_Validator  = new ValidatorNumber(default, default, false, default, false, true);
        /// <summary>
        /// Required with no length or pattern: null fails, but an empty string passes.
        /// </summary>
        public static ValidatorString BusinessRuleId_Validator  = new ValidatorString(default, default, default, true);
        /// <summary>
        /// An enum value is boxed when passed as object and is never null, so this check and the
        /// other ValidatorBase checks on enum and bool fields always pass.
        /// </summary>
        public static ValidatorBase ViolationLevel_Validator = new ValidatorBase(true);
        /// <summary>
        /// Optional arrays with no size or uniqueness limits; a null list passes.
        /// </summary>
        public static ValidatorArray Files_Validator = new ValidatorArray(default, default, false, false);
        public static ValidatorArray Recipients_Validator = new ValidatorArray(default, default, false, false);
        /// <summary>
        /// ShowStopper is a bool, so a missing JSON value leaves it false and this check still
        /// passes.
        /// </summary>
        public static ValidatorBase ShowStopper_Validator = new ValidatorBase(true);
        public static ValidatorBase ViolationType_Validator = new ValidatorBase(true);
        /// <summary>
        /// Same rule as BusinessRuleId: the description may be empty but not null.
        /// </summary>
        public static ValidatorString Description_Validator = new ValidatorString(default, default, default, true);
        public static ValidatorBase ViolationCategory_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            // Each step keeps a false result, and && skips later validators once one has failed,
            // so Description is not checked if BusinessRuleId is null.
            bool validation = true;
            validation = validation && Id_Validator.Validate(Id);
            validation = validation && BusinessRuleId_Validator.Validate(BusinessRuleId);
            validation = validation && ViolationLevel_Validator.Validate(ViolationLevel);
            validation = validation && ShowStopper_Validator.Validate(ShowStopper);
            validation = validation && ViolationType_Validator.Validate(ViolationType);
            validation = validation && Description_Validator.Validate(Description);
            validation = validation && ViolationCategory_Validator.Validate(ViolationCategory);
            return validation;
        }
        #endregion //Validation
    }
}
