/*
 * Request body for setting one metadata field through MetadataFieldNameResourceType.Post. Value is
 * sent as value, and entries in AdditionalProperties are written beside it. Json.NET reads and
 * writes only the private extension dictionary, so the callbacks copy entries to and from the
 * public dictionary around each pass.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Melvimex.Communication.Api.Extenders;
using System.Net.Http;
using System.Net.Http.Headers;



namespace Melvimex.Communication.Api.Resources.Nest.DocumentById.Metadata.MetadataFieldName
{
    public class PostRequestParameter
    {
        /// <summary>
        /// The value of the metadata field.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        
        public string Value { get; set; }
    
    
        // for additional, undefined properties
		
        [JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }
    
        [JsonExtensionData]
				private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }
    
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null) 
            {
				// Reading {"value":"x","tag":"y"} sets Value to x and leaves tag in a new
				// AdditionalProperties dictionary.
				this.AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
        }
		
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null) 
            {
				// Runs before writing, for example when Post serializes the body, so caller-added
				// entries are sent as extra top-level fields.
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
        }
    
        public bool Validate()
        {
            return
            Value_Validator.Validate(this.Value)		;
        }
        
        // used validator fields
        public static ValidatorString Value_Validator = new ValidatorString(null, null, null, true);
    }
}
