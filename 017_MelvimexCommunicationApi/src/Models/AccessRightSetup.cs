/*
 * Carries the fields sent to set up an access right: an optional access type, id, phone number and
 * password, each omitted from JSON when null. Every validator here is built with a final false.
 * Validate accepts any instance outright, so none of these bounds is applied through it.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class AccessRightSetup 
    {    
        [Newtonsoft.Json.JsonProperty("accessType", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
		[JsonConverter(typeof(Melvimex.Communication.Api.Base.TolerantStringEnumConverter))]
        public Melvimex.Communication.Api.Models.EAccessRightType? AccessType { get; set; }
    
        [Newtonsoft.Json.JsonProperty("id", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("phonenumber", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Phonenumber { get; set; }
    
        [Newtonsoft.Json.JsonProperty("password", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Password { get; set; }
    
        public bool Validate()
        {
            return true;
        }
        public static Melvimex.Communication.Api.Base.ValidatorBase AccessType_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Phonenumber_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        default(int?),
        null,
        false
        );
        /// <summary>
        /// Bounds are 72 and 1, the same pair ContactAdditional uses for AccessRightPassword, while
        /// Phonenumber gets 255 and no second bound.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Password_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        72,
        1,
        null,
        false
        );
    }
}
