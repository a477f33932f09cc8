/*
 * Holds extra details for a contact: an access right password, full name, id, identifier, language
 * and phone number, every one but Id omitted from JSON when null. Validate checks only Id, so the
 * password bounds and language pattern below are not applied by it.
 */
namespace Melvimex.Communication.Api.Models
{
	using Newtonsoft.Json;

    public class ContactAdditional 
    {    
        /// <summary>
        /// This is serialized like any other string property, so a set password appears in the JSON
        /// this object produces.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("accessRightPassword", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string AccessRightPassword { get; set; }
    
        [Newtonsoft.Json.JsonProperty("fullName", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string FullName { get; set; }
    
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.Default)]
        public string Id { get; set; }
    
        [Newtonsoft.Json.JsonProperty("identifier", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Identifier { get; set; }
    
        [Newtonsoft.Json.JsonProperty("language", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Language { get; set; }
    
        [Newtonsoft.Json.JsonProperty("phonenumber", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, Required = Newtonsoft.Json.Required.Default)]
        public string Phonenumber { get; set; }
    
        /// <summary>
        /// An instance with only Id set, and every other field null, passes.
        /// </summary>
        public bool Validate()
        {
            return Id_Validator.Validate(Id);
        }
        /// <summary>
        /// Bounds are 72 and 1, matching Password_Validator in AccessRightSetup.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString AccessRightPassword_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        72,
        1,
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString FullName_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        1,
        null,
        false
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Id_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Identifier_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        null,
        false
        );
        /// <summary>
        /// The pattern allows only two or three lowercase ASCII letters. "en" and "deu" match,
        /// while "EN", "e" and "en-GB" fail.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Language_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        default(int?),
        default(int?),
        @"^[a-z]{2,3}$",
        false
        );
        /// <summary>
        /// Bound is 255 with no second bound, as in AccessRightSetup.Phonenumber_Validator.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Phonenumber_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        default(int?),
        null,
        false
        );
    }
}
