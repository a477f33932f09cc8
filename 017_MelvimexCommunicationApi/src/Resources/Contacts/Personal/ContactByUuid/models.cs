/*
 * Defines the JSON bodies for updating and reading one personal contact, and the response wrappers
 * returned by ContactByUuidResourceType. Put and Delete replies are plain Response objects with no
 * typed content. GetResponse turns a 200 body into GetOKContent on first access and caches it.
 * Each property is paired with a static validator instance.
 */
using System.Collections.Generic;
using System.Collections;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Contacts.Personal.ContactByUuid
{
    /// <summary>
    /// Every property carries NullValueHandling.Ignore, so fields left null are omitted from the
    /// JSON and only the set fields are sent.
    /// </summary>
    public class PutRequestParameter {
        [JsonProperty("accessRightPassword", NullValueHandling = NullValueHandling.Ignore)]
        public string AccessRightPassword { get; set; }
        
        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }
        
        [JsonProperty("identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }
        
        [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
        public string Language { get; set; }
        
        [JsonProperty("phonenumber", NullValueHandling = NullValueHandling.Ignore)]
        public string Phonenumber { get; set; }
        public bool Validate() {
            return true;
        }
        public static ValidatorString AccessRightPassword_Validator  = new ValidatorString(72, 1, null, false);
        public static ValidatorString FullName_Validator  = new ValidatorString(255, 1, null, false);
        public static ValidatorString Identifier_Validator  = new ValidatorString(null, null, null, false);
        /// <summary>
        /// The pattern admits two or three lowercase ASCII letters, e.g. "en" or "deu", and rejects
        /// "EN" or "english".
        /// </summary>
        public static ValidatorString Language_Validator  = new ValidatorString(null, null, @"^[a-z]{2,3}$", false);
        public static ValidatorString Phonenumber_Validator  = new ValidatorString(255, null, null, false);
    }
    
    public class PutResponse: Response {
    }
    
    public class DeleteResponse: Response {
    }
    
    /// <summary>
    /// Email has no null-handling override, unlike the other properties, and its validator is the
    /// only one Validate calls.
    /// </summary>
    public class GetOKContent : ResponseContent {
        [JsonProperty("email")]
        public string Email { get; set; }
        
        [JsonProperty("uuid", NullValueHandling = NullValueHandling.Ignore)]
        public string Uuid { get; set; }
        
        [JsonProperty("profile", NullValueHandling = NullValueHandling.Ignore)]
        public ContactProfile Profile { get; set; }
        
        [JsonProperty("personal", NullValueHandling = NullValueHandling.Ignore)]
        public ContactAdditional Personal { get; set; }
        
        [JsonProperty("organization", NullValueHandling = NullValueHandling.Ignore)]
        public ContactAdditional Organization { get; set; }
        
        [JsonProperty("verifications", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<EntityVerification> Verifications { get; set; }
        public bool Validate() {
            return Email_Validator.Validate(Email);
        }
        public static ValidatorString Email_Validator  = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        public static ValidatorString Uuid_Validator  = new ValidatorString(null, null, null, false);
        public static ValidatorBase Profile_Validator  = new ValidatorBase(false);
        public static ValidatorBase Personal_Validator  = new ValidatorBase(false);
        public static ValidatorBase Organization_Validator  = new ValidatorBase(false);
        public static ValidatorArray Verifications_Validator  = new ValidatorArray(null, null, false, false);
    }
    
    public class GetResponse : Response {

        private ResponseContent _typedContent;
        public override Base.ResponseContent Content {
            get {
                // Only a non-null parsed body is cached; for non-200 statuses nothing is read and
                // each access returns null.
                if (_typedContent!= null)
                    return _typedContent;
                switch (this.StatusCode){
                    case HttpStatusCode.OK:
                        // Blocks until the body is read and deserialized into GetOKContent.
                        _typedContent = this.RawContent.ReadAsAsync<Resources.Contacts.Personal.ContactByUuid.GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                    
                }
                return _typedContent;
            }
        }
        
        public virtual GetOKContent ContentOK {
            get {
                // Null when the status was not 200.
                return this.Content as GetOKContent;
            }
        }
    }    
}
