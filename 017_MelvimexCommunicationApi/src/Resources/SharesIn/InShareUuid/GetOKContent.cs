/*
 * Holds the JSON body of a successful inbound-share lookup, with one static validator next to each
 * property. Json.NET fills the properties by their JsonProperty names when GetResponse
 * deserializes a 200 reply. Validate runs the validators one after another and stops at the first
 * one that rejects its value. The validators are static, so every instance shares the same ones.
 */
namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    
    
    public class GetOKContent : ResponseContent {
        
        /// <summary>
        /// Static and shared by every instance, like the validators below; Validate passes it the
        /// whole AccessRights collection.
        /// </summary>
        public static ValidatorArray AccessRights_Validator = new ValidatorArray(null, null, false, true);
        // AccessRights
        [JsonProperty("accessRights")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.AccessRightResponse> AccessRights { get; set; }
        
        public static ValidatorBase AllowDevicesToRemember_Validator = new ValidatorBase(true);
        // AllowDevicesToRemember
        [JsonProperty("allowDevicesToRemember")]
        public bool AllowDevicesToRemember { get; set; }
        
        public static ValidatorString ConversationCreatorAccountUuid_Validator = new ValidatorString(null, null, null, true);
        // ConversationCreatorAccountUuid
        [JsonProperty("conversationCreatorAccountUuid")]
        public string /* REF PRIMITIVE STRING */ ConversationCreatorAccountUuid { get; set; }
        
        public static ValidatorString ConversationId_Validator = new ValidatorString(null, null, null, true);
        // ConversationId
        [JsonProperty("conversationId")]
        public string /* REF PRIMITIVE STRING */ ConversationId { get; set; }
        
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        // Id
        [JsonProperty("id")]
        public string /* REF PRIMITIVE STRING */ Id { get; set; }
        
        /// <summary>
        /// Opened is a nullable timestamp, and NullValueHandling.Ignore lets the JSON leave it out
        /// or set it to null; in both cases the property stays null.
        /// </summary>
        public static ValidatorBase Opened_Validator = new ValidatorBase(false);
        // Opened
        [JsonProperty("opened", NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<DateTimeOffset> Opened { get; set; }
        
        public static ValidatorBase Revoked_Validator = new ValidatorBase(true);
        // Revoked
        [JsonProperty("revoked")]
        public bool Revoked { get; set; }
        
        /// <summary>
        /// Validates the values of this object against the constraints specified in the api file.
        /// </summary>
        /// <returns>Returns false in case a constraint was violated, true otherwise.</returns>
        public bool Validate() {
            // Checks run in declaration order and return false at the first failure, so a false
            // result does not say which property failed or whether later ones would also fail.
            if ((GetOKContent.AccessRights_Validator.Validate(this.AccessRights) == false)) {
                return false;
            }
            if ((GetOKContent.AllowDevicesToRemember_Validator.Validate(this.AllowDevicesToRemember) == false)) {
                return false;
            }
            if ((GetOKContent.ConversationCreatorAccountUuid_Validator.Validate(this.ConversationCreatorAccountUuid) == false)) {
                return false;
            }
            if ((GetOKContent.ConversationId_Validator.Validate(this.ConversationId) == false)) {
                return false;
            }
            if ((GetOKContent.Id_Validator.Validate(this.Id) == false)) {
                return false;
            }
            if ((GetOKContent.Revoked_Validator.Validate(this.Revoked) == false)) {
                return false;
            }
            // Reached only when all six validators called above accepted their values.
            return true;
        }
    }
}
