namespace Melvimex.Communication.Api.Resources.Signup.Create {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    
    
    /// <summary>
    /// Body of a 200 reply to the signup lookup. Validate has to be called explicitly;
    /// deserializing does not run it.
    /// </summary>
    public class GetOKContent : ResponseContent {
        
        /// <summary>
        /// The length is capped at 255 characters. The pattern accepts letters from any script on
        /// both sides of the '@' and needs at least one dot in the domain.
        /// </summary>
        public static ValidatorString EmailAddress_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&\'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);
        // EmailAddress
        [JsonProperty("emailAddress")]
        public string /* REF PRIMITIVE STRING */ EmailAddress { get; set; }
        /// <summary>
        /// true marks Subscription as required. Its nested fields are not checked here.
        /// </summary>
        public static ValidatorBase Subscription_Validator = new ValidatorBase(true);
        // Subscription
        [JsonProperty("subscription")]
        public Melvimex.Communication.Api.Models.Subscription Subscription { get; set; }
        
        /// <summary>
        /// Validates the values of this object against the constraints specified in the api file.
        /// </summary>
        /// <returns>Returns false in case a constraint was violated, true otherwise.</returns>
        public bool Validate() {
            if ((GetOKContent.EmailAddress_Validator.Validate(this.EmailAddress) == false)) {
                return false;
            }
            if ((GetOKContent.Subscription_Validator.Validate(this.Subscription) == false)) {
                return false;
            }
            return true;
        }
    }
}
