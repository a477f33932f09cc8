/*
 * Request body for the account-creation POST, which Json.NET serializes under the JsonProperty
 * names. Static validators hold each field's constraints, and Validate checks AccountType,
 * FullName, Password and Token in that order. Two serialization callbacks keep a public
 * AdditionalProperties dictionary in step with the private extension-data dictionary, so JSON
 * fields with no matching property survive a read and are written back out.
 */
namespace Melvimex.Communication.Api.Resources.Signup.Create {
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Net.Http.Headers;
    using System.Runtime.Serialization;
    using System.Web;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Api.Models;
    
    
    
    public class PostRequestParameter {
        
        public static ValidatorBase AccountType_Validator = new ValidatorBase(true);
        // AccountType
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        [JsonProperty("accountType")]
        public Melvimex.Communication.Api.Models.EAccountType AccountType { get; set; }
        
        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, true);
        // FullName
        [JsonProperty("fullName")]
        public string /* REF PRIMITIVE STRING */ FullName { get; set; }
        
        public static ValidatorBase Organization_Validator = new ValidatorBase(false);
        // Organization
        [JsonProperty("organization", NullValueHandling = NullValueHandling.Ignore)]
        public Melvimex.Communication.Api.Models.EntityOrganization Organization { get; set; }
        
        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);
        // Password
        [JsonProperty("password")]
        public string /* REF PRIMITIVE STRING */ Password { get; set; }
        
        /// <summary>
        /// Accepts either of two shapes: three dot-separated segments of letters, digits and a few
        /// symbols after a fixed three-character prefix, or a Z followed by three dot-separated
        /// digit groups and a last segment that may also contain /.
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);
        // Token
        [JsonProperty("token")]
        public string /* REF PRIMITIVE STRING */ Token { get; set; }
        /// Key value pairs of unmapped additional properties (usually send by a more recent version of the api)
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        /// <summary>
        /// Json.NET reads unknown fields into this dictionary and writes them from it; the
        /// serializer ignores the public AdditionalProperties, which the two callbacks below keep
        /// in step.
        /// </summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }
        
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            if ((this._additionalProperties != null)) {
                // Copies into a new dictionary, so later edits to AdditionalProperties do not
                // change the extension-data dictionary until the next serialization.
                this.AdditionalProperties = this._additionalProperties.ToDictionary(kv => kv.Key, kv => ((object)(kv.Value)));
            }
        }
        
        [OnSerializing]
        private void OnSerializing(StreamingContext context) {
            if ((this.AdditionalProperties != null)) {
                // Runs before writing, so entries set on AdditionalProperties are emitted as extra
                // top-level JSON fields.
                this._additionalProperties = this.AdditionalProperties.ToDictionary(kv => kv.Key, kv => ((object)(kv.Value)));
            }
        }
        
        /// <summary>
        /// Validates the values of this object against the constraints specified in the api file.
        /// </summary>
        /// <returns>Returns false in case a constraint was violated, true otherwise.</returns>
        public bool Validate() {
            // Returns false at the first failing field, so the result does not say which one
            // failed; CreateResourceType calls this only when an OnValidationError handler is set.
            if ((PostRequestParameter.AccountType_Validator.Validate(this.AccountType) == false)) {
                return false;
            }
            if ((PostRequestParameter.FullName_Validator.Validate(this.FullName) == false)) {
                return false;
            }
            if ((PostRequestParameter.Password_Validator.Validate(this.Password) == false)) {
                return false;
            }
            if ((PostRequestParameter.Token_Validator.Validate(this.Token) == false)) {
                return false;
            }
            return true;
        }
    }
}
