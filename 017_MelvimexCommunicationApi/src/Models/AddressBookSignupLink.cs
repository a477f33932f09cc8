/*
 * Holds a signup link and keeps any JSON properties it does not map. Newtonsoft.Json stores
 * unknown keys in the private extension dictionary, OnDeserialized copies them into the public
 * AdditionalProperties, and OnSerializing copies the public dictionary back just before writing,
 * so callers read and edit only AdditionalProperties.
 */
#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using System = global::System;
    using System.Collections.Generic;
    using System.Linq;
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Runtime.Serialization;

    /// <summary>The response body contains the link that can be used to signup users with the account type `contactPerson` on the self service signup route.</summary>
    public class AddressBookSignupLink 
    {
        [JsonProperty("link", NullValueHandling = NullValueHandling.Ignore)]
        public string Link { get; set; }

        /// <summary>Gets or sets additional properties</summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        #region Additional properties

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this._additionalProperties != null)
            {
                // ToDictionary builds a new dictionary, so later edits to AdditionalProperties
                // reach the JSON only when OnSerializing copies them back.
                this.AdditionalProperties = this._additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // With AdditionalProperties null the private dictionary keeps its last contents and
            // extras read earlier are still written; assign an empty dictionary to write none.
            if (this.AdditionalProperties != null)
            {
                this._additionalProperties = this.AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        #endregion
        #region Validators
        public static ValidatorString Link_Validator = new ValidatorString(null, null, null, false);
        public bool Validate()
        {
            return true;
        }
        #endregion
    }
}
#pragma warning restore 1591
