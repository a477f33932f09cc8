/*
 * Describes an admin role with a uuid, a display name and a flag for whether it is tied to an
 * organization. Validate runs all three validators in order with && and stops at the first that
 * fails.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class AdminRole 
    {    
        [Newtonsoft.Json.JsonProperty("uuid", Required = Newtonsoft.Json.Required.Default)]
        public string Uuid { get; set; }
    
        [Newtonsoft.Json.JsonProperty("displayName", Required = Newtonsoft.Json.Required.Default)]
        public string DisplayName { get; set; }
    
        /// <summary>
        /// This is a plain bool, so a missing isOrganizationSpecific key leaves it false and its
        /// validator receives a value rather than null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isOrganizationSpecific", Required = Newtonsoft.Json.Required.Default)]
        public bool IsOrganizationSpecific { get; set; }
    
        public bool Validate()
        {
            return Uuid_Validator.Validate(Uuid) && DisplayName_Validator.Validate(DisplayName) && IsOrganizationSpecific_Validator.Validate(IsOrganizationSpecific);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString Uuid_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        /// <summary>
        /// Bounds are 255 and 1, while Uuid gets none.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString DisplayName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        1,
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase IsOrganizationSpecific_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        true
        );
    }
}
