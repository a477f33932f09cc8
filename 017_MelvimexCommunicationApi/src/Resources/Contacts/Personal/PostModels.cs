/*
 * Defines the JSON body for creating a personal contact and the plain response type its Post
 * returns. Validate applies only the email rule, and the other static validators sit beside their
 * properties.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Contacts.Personal
{
    /// <summary>
    /// All fields except email are left out of the JSON when null.
    /// </summary>
    public class PostRequestParameter {
        [JsonProperty("accessRightPassword", NullValueHandling = NullValueHandling.Ignore)]
        public string AccessRightPassword { get; set; }
        
        [JsonProperty("email")]
        public string Email { get; set; }
        
        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }
        
        [JsonProperty("identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { get; set; }
        
        [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
        public string Language { get; set; }
        
        [JsonProperty("phonenumber", NullValueHandling = NullValueHandling.Ignore)]
        public string Phonenumber { get; set; }
        public bool Validate() {
            return Email_Validator.Validate(Email);
        }
        public static ValidatorString AccessRightPassword_Validator  = new ValidatorString(72, 1, null, false);
        public static ValidatorString Email_Validator  = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        public static ValidatorString FullName_Validator  = new ValidatorString(255, 1, null, false);
        public static ValidatorString Identifier_Validator  = new ValidatorString(null, null, null, false);
        public static ValidatorString Language_Validator  = new ValidatorString(null, null, @"^[a-z]{2,3}$", false);
        public static ValidatorString Phonenumber_Validator  = new ValidatorString(255, null, null, false);
    }
    
    /// <summary>
    /// Carries only the raw status, headers and body; nothing is parsed for it.
    /// </summary>
    public class PostResponse: Response {
    }    
}
