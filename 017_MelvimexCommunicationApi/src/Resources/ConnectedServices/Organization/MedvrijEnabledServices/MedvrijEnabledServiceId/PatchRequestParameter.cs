/*
 * Body for the PATCH on one Medvrij enabled service. Its three properties can be null and are left
 * out of the JSON when null, so only the fields that are set get sent. Validate returns true
 * without running the static validators, so a PATCH body never reaches OnValidationError.
 */
namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.MedvrijEnabledServiceId
{
    public class PatchRequestParameter
    {
        /// <summary>
        /// The last constructor argument is false here, while the matching GET validators pass
        /// true.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString AgbCode_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            false
        );
        [Newtonsoft.Json.JsonProperty("agbCode",NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string AgbCode { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorBase AutoUse_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
            false
        );
        /// <summary>
        /// AutoUse is nullable, unlike the GET reply's bool, so null means "leave unchanged" and is
        /// not sent as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("autoUse",NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? AutoUse { get; set; }
		
        public static Melvimex.Communication.Api.Base.ValidatorString DisplayName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
            null,
            null,
            null,
            false
        );
        [Newtonsoft.Json.JsonProperty("displayName",NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DisplayName { get; set; }
		
        /// <summary>
        /// Returns true without reading any property, so the three validators above are never
        /// consulted through this method.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
    }
}
