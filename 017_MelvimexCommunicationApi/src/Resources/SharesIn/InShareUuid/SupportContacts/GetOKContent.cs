/*
 * Holds the JSON body of a 200 support-contacts reply, with a static validator next to each
 * property. Validate checks Name and then CanNotifySender, and returns false at the first value
 * rejected.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.SupportContacts {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    
    
    public class GetOKContent : ResponseContent {
        
        public static ValidatorString Name_Validator = new ValidatorString(null, null, null, true);
        // Name
        [JsonProperty("name")]
        public string /* REF PRIMITIVE STRING */ Name { get; set; }
        
        public static ValidatorBase CanNotifySender_Validator = new ValidatorBase(true);
        // CanNotifySender
        [JsonProperty("canNotifySender")]
        public bool CanNotifySender { get; set; }
        
        /// <summary>
        /// Phonenumber, Url and EmailContact use NullValueHandling.Ignore, so a null or missing
        /// value in the JSON leaves the property null.
        /// </summary>
        public static ValidatorString Phonenumber_Validator = new ValidatorString(255, null, null, false);
        // Phonenumber
        [JsonProperty("phonenumber", NullValueHandling = NullValueHandling.Ignore)]
        public string /* REF PRIMITIVE STRING */ Phonenumber { get; set; }
        
        public static ValidatorString Url_Validator = new ValidatorString(null, null, null, false);
        // Url
        [JsonProperty("url", NullValueHandling = NullValueHandling.Ignore)]
        public string /* REF PRIMITIVE STRING */ Url { get; set; }
        
        public static ValidatorString EmailContact_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", false);
        // EmailContact
        [JsonProperty("emailContact", NullValueHandling = NullValueHandling.Ignore)]
        public string /* REF PRIMITIVE STRING */ EmailContact { get; set; }
        
        /// <summary>
        /// Validates the values of this object against the constraints specified in the api file.
        /// </summary>
        /// <returns>Returns false in case a constraint was violated, true otherwise.</returns>
        public bool Validate() {
            // Fails at the first rejected value, so a false result does not say which property
            // failed.
            if ((GetOKContent.Name_Validator.Validate(this.Name) == false)) {
                return false;
            }
            if ((GetOKContent.CanNotifySender_Validator.Validate(this.CanNotifySender) == false)) {
                return false;
            }
            return true;
        }
    }
}
