/*
 * Models a returned contact: a required email plus an optional uuid, profile, personal and
 * organization details, and verification entries, the optional ones omitted from JSON when null.
 * Personal and Organization share the ContactAdditional shape. Validate checks only Email, so
 * nothing inside the nested objects is validated through this call.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
	using Newtonsoft.Json;

    public class ContactResponse 
    {    
        [Newtonsoft.Json.JsonProperty("email", Required = Newtonsoft.Json.Required.Default)]
        public string Email { get; set; }
    
        [Newtonsoft.Json.JsonProperty("uuid", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Uuid { get; set; }
    
        [Newtonsoft.Json.JsonProperty("profile", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public Melvimex.Communication.Api.Models.ContactProfile Profile { get; set; }
    
        /// <summary>
        /// This has the same type as Organization, so each can carry its own id, language and
        /// access right password.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("personal", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public Melvimex.Communication.Api.Models.ContactAdditional Personal { get; set; }
    
        [Newtonsoft.Json.JsonProperty("organization", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public Melvimex.Communication.Api.Models.ContactAdditional Organization { get; set; }
    
        /// <summary>
        /// Each element is an EntityVerification, and the collection is null when the key is
        /// absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("verifications", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntityVerification> Verifications { get; set; }
    
        public bool Validate()
        {
            // A contact whose nested Personal lacks an Id still passes, since ContactAdditional's
            // own Validate is not called here.
            return Email_Validator.Validate(Email);
        }
        /// <summary>
        /// Uses the same bound and pattern as AutoCompleteResultsResponse.Email_Validator, with the
        /// 255 bound given alongside the pattern.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Email_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        default(int?),
        @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$",
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Uuid_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        /// <summary>
        /// Profile, Personal and Organization each get a plain ValidatorBase built with false.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase Profile_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase Personal_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorBase Organization_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(
        false
        );
        /// <summary>
        /// Unlike ApiKey.Permissions_Validator, both flags here are false.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorArray Verifications_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(
        default(int?),
        default(int?),
        false,
        false
        );
    }
}
