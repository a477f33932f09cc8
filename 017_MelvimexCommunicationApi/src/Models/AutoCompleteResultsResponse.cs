/*
 * Holds one autocomplete hit: an email plus an optional full name and picture. Validate checks
 * only the email, against a 255 bound and an address pattern.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class AutoCompleteResultsResponse 
    {    
        [Newtonsoft.Json.JsonProperty("email", Required = Newtonsoft.Json.Required.Default)]
        public string Email { get; set; }
    
        [Newtonsoft.Json.JsonProperty("fullName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string FullName { get; set; }
    
        [Newtonsoft.Json.JsonProperty("picture", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Picture { get; set; }
    
        public bool Validate()
        {
            return Email_Validator.Validate(Email);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        default(int?),
        @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
        true
        );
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
    }
}
