/*
 * Holds a contact's display profile: full name, picture, masked phone number, organization name
 * and logo, each optional and left out of JSON when null. Validate returns true for any instance,
 * and every validator here ends in false, so an empty profile is accepted.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class ContactProfile 
    {    
        /// <summary>
        /// Only FullName carries bounds, 255 and 1. The other four validators take no bounds and no
        /// pattern.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("fullName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string FullName { get; set; }
    
        [Newtonsoft.Json.JsonProperty("picture", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Picture { get; set; }
    
        /// <summary>
        /// The value is stored as given; this class does no masking, and no pattern checks its
        /// format.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("maskedPhonenumber", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string MaskedPhonenumber { get; set; }
    
        [Newtonsoft.Json.JsonProperty("organizationName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string OrganizationName { get; set; }
    
        /// <summary>
        /// picture and organizationLogo are plain strings with no format check.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("organizationLogo", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string OrganizationLogo { get; set; }
    
        /// <summary>
        /// ContactResponse.Validate does not reach this method, so a nested profile is not checked
        /// from there either.
        /// </summary>
        public bool Validate()
        {
            return true;
        }
        public static Melvimex.Communication.Api.Base.ValidatorString FullName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        1,
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Picture_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString MaskedPhonenumber_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString OrganizationName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString OrganizationLogo_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
    }
}
