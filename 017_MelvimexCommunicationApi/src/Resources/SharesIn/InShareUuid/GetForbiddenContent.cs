namespace Melvimex.Communication.Api.Resources.SharesIn.InShareUuid {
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
    /// Body of a 403 reply, giving why access to the share was refused.
    /// </summary>
    public class GetForbiddenContent : ResponseContent {
        
        /// <summary>
        /// The tolerant converter lets enum strings the client does not know still deserialize.
        /// </summary>
        public static ValidatorBase Reason_Validator = new ValidatorBase(true);
        // Reason
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        [JsonProperty("reason")]
        public Melvimex.Communication.Api.Models.EShareForbiddenReason Reason { get; set; }
        
        /// <summary>
        /// Recovery is optional and Validate does not check it.
        /// </summary>
        public static ValidatorBase Recovery_Validator = new ValidatorBase(false);
        // Recovery
        [JsonProperty("recovery", NullValueHandling = NullValueHandling.Ignore)]
        public Melvimex.Communication.Api.Models.ShareRecovery Recovery { get; set; }
        
        /// <summary>
        /// Validates the values of this object against the constraints specified in the api file.
        /// </summary>
        /// <returns>Returns false in case a constraint was violated, true otherwise.</returns>
        public bool Validate() {
            if ((GetForbiddenContent.Reason_Validator.Validate(this.Reason) == false)) {
                return false;
            }
            return true;
        }
    }
}
