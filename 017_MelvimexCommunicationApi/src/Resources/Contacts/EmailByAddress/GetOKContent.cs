/*
 * Typed body of a 200 reply for a contact looked up by email: the address, an optional id,
 * profile, personal and organization details, and verifications, each with a static validator.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.Contacts.EmailByAddress
{
    public class GetOKContent : ResponseContent
    {
        
        [JsonProperty("email")]
        public string Email { get; set; }
        /// <summary>
        /// Requires a local part of letters, digits and the listed symbols split by single dots,
        /// then '@' and two or more dot-separated labels; 'x@y' fails because there is no dot after
        /// '@'.
        /// </summary>
        public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&\'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
        
        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET leave this property out when serializing a null
        /// value and skip a JSON null when reading, leaving the property unchanged.
        /// </summary>
        [JsonProperty("uuid", NullValueHandling = NullValueHandling.Ignore)]
        public string Uuid { get; set; }
        public static ValidatorString Uuid_Validator = new ValidatorString(null, null, null, false);
        
        [JsonProperty("profile", NullValueHandling = NullValueHandling.Ignore)]
        public ContactProfile Profile { get; set; }
        public static ValidatorBase Profile_Validator = new ValidatorBase(false);
        
        [JsonProperty("personal", NullValueHandling = NullValueHandling.Ignore)]
        public ContactAdditional Personal { get; set; }
        public static ValidatorBase Personal_Validator = new ValidatorBase(false);
        
        [JsonProperty("organization", NullValueHandling = NullValueHandling.Ignore)]
        public ContactAdditional Organization { get; set; }
        public static ValidatorBase Organization_Validator = new ValidatorBase(false);
        
        [JsonProperty("verifications", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<EntityVerification> Verifications { get; set; }
        public static ValidatorArray Verifications_Validator = new ValidatorArray(null, null, false, false);

        /// <summary>
        /// The result depends on Email alone; the optional fields do not affect it.
        /// </summary>
        public bool Validate()
        {
            var success = true;
            success = success && Email_Validator.Validate(Email);
            return success;
        }
    }
}
