/*
 * Carries the body of the invite POST: full name, password and token, plus any extra JSON
 * properties. Unknown properties from deserialization, and entries a caller puts in
 * AdditionalProperties, pass through the private extension-data dictionary via the two
 * serialization callbacks.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Resources.Signup.Invite
{
    public partial class PostRequestParameter
    {
        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, true);

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);

        [JsonProperty("password")]
        public string Password { get; set; }

        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Newtonsoft fills this with every JSON property that matches no declared one, and writes
        /// its entries back as top-level properties when serializing.
        /// </summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null) { AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value); }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // Copies the public dictionary into the extension-data one just before writing, so
            // extras set by a caller appear in the JSON.
            if (AdditionalProperties != null) { _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value); }
        }

        public bool Validate()
        {
            return FullName_Validator.Validate(FullName) && Password_Validator.Validate(Password) && Token_Validator.Validate(Token);
        }
    }
}
