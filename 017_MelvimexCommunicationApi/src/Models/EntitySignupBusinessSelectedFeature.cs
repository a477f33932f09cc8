/*
 * Holds an id and an active flag read from JSON, and keeps any other JSON properties so they
 * survive a read-then-write round trip. Newtonsoft fills the private extension dictionary, and the
 * two callbacks copy it to and from the public one.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class EntitySignupBusinessSelectedFeature
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                // A fresh copy is made here. For {"id":"a","active":true,"x":1} only "x" lands in
                // AdditionalProperties, and later edits reach the JSON only through OnSerializing.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                // When AdditionalProperties is null, this copy is skipped and the previously read
                // extra properties are written back unchanged.
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase Active_Validator = new ValidatorBase(true);

        public bool Validate()
        {
            return 
                Id_Validator.Validate(Id)
                && Active_Validator.Validate(Active);
        }
    }
}
