/*
 * Holds the organization sent in a business signup, with a name and an "ein" that is left out of
 * the output while null, and round-trips JSON keys it does not map. Unknown keys land in the
 * private extension dictionary, OnDeserialized copies them to AdditionalProperties, and
 * OnSerializing copies them back before Newtonsoft.Json writes the object.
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

    /// <summary>The organization is the object your email domains will belong to</summary>
    public class EntitySignupBusinessOrganization 
    {
        /// <summary>The name of the organization</summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>The EIN of the organization</summary>
        [JsonProperty("ein", NullValueHandling = NullValueHandling.Ignore)]
        public string Ein { get; set; }

        /// <summary>Gets or sets additional properties</summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// JsonIgnore keeps this public copy out of the JSON itself; its entries are written only
        /// through the private extension dictionary.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        #region Additional properties

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this._additionalProperties != null)
            {
                // Each OnDeserialized call replaces AdditionalProperties with a fresh dictionary
                // built from the private one.
                this.AdditionalProperties = this._additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // The null check leaves any earlier private copy in place, so an empty dictionary, not
            // null, is what drops extras read during deserialization.
            if (this.AdditionalProperties != null)
            {
                this._additionalProperties = this.AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        #endregion
        #region Validators
        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);

        public static ValidatorString Ein_Validator = new ValidatorString(32, null, null, false);
        public bool Validate()
        {
            return Name_Validator.Validate(Name);
        }
        #endregion
    }
}
#pragma warning restore 1591
