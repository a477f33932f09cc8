/*
 * Holds the list of per-key recovery results and keeps any undeclared JSON properties so they
 * survive a read-then-write round trip. While reading, Newtonsoft.Json fills the private extension
 * dictionary, and the OnDeserialized hook copies it into AdditionalProperties. Before writing, the
 * OnSerializing hook copies AdditionalProperties back into the private dictionary.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Details on how many recoveries were performed
    /// </summary>
    public class RecoveryResultDetails
    {
        // Recoveries
        /// <summary>Gets or sets RecoveryResultDetails.Recoveries</summary>
        [ JsonProperty("recoveries") ]
        public ICollection<RecoveryResultItem> Recoveries { get; set; }
        public static ValidatorArray Recoveries_Validator = new ValidatorArray(
        null,
        null,
        false,
        true
        );

        // Allows undocumented properties
        [ JsonIgnore ]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        /// <summary>
        /// JsonExtensionData collects every unmatched JSON property into this dictionary and writes
        /// its entries back as top-level properties. The public copy is JsonIgnore so it is not
        /// also written as a nested object.
        /// </summary>
        [ JsonExtensionData ]
        private Dictionary<string, object> _additionalProperties
        {
            get;
            set;
        }
        [ System.Runtime.Serialization.OnDeserialized ]
        private void _OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        [ System.Runtime.Serialization.OnSerializing ]
        private void _OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // When AdditionalProperties is null, the private dictionary keeps what it last held,
            // and those entries are still written.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        // Validate
        /// <summary>
        /// RecoveryResultDetailsの検証
        /// </summary>
        public bool Validate()
        {
            // Recoveries is the only property, so Validate is just its validator.
            return true
                && Recoveries_Validator.Validate(Recoveries)
                ;
        }
    }
}
