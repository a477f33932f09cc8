/*
 * Pairs an account key id with a count of recovered messages and keeps any undeclared JSON
 * properties. Unknown properties reach the private dictionary on read, are copied into
 * AdditionalProperties after deserialization, and are copied back just before serialization.
 * Validate checks both declared properties in order.
 */
namespace Melvimex.Communication.Api.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Melvimex.Communication.Api.Base;

    /// <summary>
    /// Account key ID and the amount of messages recovered with this account key ID
    /// </summary>
    public class RecoveryResultItem
    {
        // AccountKeyId
        /// <summary>Gets or sets RecoveryResultItem.AccountKeyId</summary>
        [ JsonProperty("accountKeyId") ]
        public string AccountKeyId { get; set; }
        public static ValidatorString AccountKeyId_Validator = new ValidatorString(
        null,
        null,
        null,
        true
        );
        
        // Recovered
        /// <summary>Gets or sets RecoveryResultItem.Recovered</summary>
        [ JsonProperty("recovered") ]
        public long Recovered { get; set; }
        /// <summary>
        /// Recovered is a plain long, so a body without "recovered" deserializes to 0 rather than
        /// null, and its validator always receives a number.
        /// </summary>
        public static ValidatorNumber Recovered_Validator = new ValidatorNumber(
        null,
        null,
        false,
        null,
        false,
        true
        );

        // Allows undocumented properties
        [ JsonIgnore ]
        public Dictionary<string, object> AdditionalProperties { get; set; }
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
                // ToDictionary builds a new dictionary, so changes to AdditionalProperties after
                // reading do not reach the private one until the next serialization. The values
                // themselves are the same objects in both dictionaries.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        [ System.Runtime.Serialization.OnSerializing ]
        private void _OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                // This runs before Newtonsoft.Json reads the extension data, which is why edits
                // made to AdditionalProperties appear in the output.
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        // Validate
        /// <summary>
        /// RecoveryResultItemの検証
        /// </summary>
        public bool Validate()
        {
            return true
                && AccountKeyId_Validator.Validate(AccountKeyId)
                && Recovered_Validator.Validate(Recovered)
                ;
        }
    }
}
