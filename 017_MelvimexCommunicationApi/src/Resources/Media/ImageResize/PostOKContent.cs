/*
 * Holds the JSON body of a successful image resize reply. The url field maps to Url, and any other
 * fields are kept in AdditionalProperties. Json.NET fills the private extension dictionary, and
 * the two serialization callbacks copy entries between it and the public one.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Melvimex.Communication.Api.Extenders;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Melvimex.Communication.Api.Resources.Media.ImageResize
{
    public class PostOKContent : ResponseContent
    {
        /// <summary>
        /// Image url
        /// </summary>
        [JsonProperty(PropertyName = "url")]
        
        public string Url { get; set; }
    
    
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
				// This makes a copy, not a shared instance. For {"url":"a","width":10}, Url
				// becomes a, and AdditionalProperties gets its own dictionary holding width.
				this.AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
        }
		
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null) 
            {
				// Copied back before writing, so entries added to AdditionalProperties are written
				// as top-level JSON fields next to url.
				_additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
			}
        }
    
        public bool Validate()
        {
            // Only Url is checked; extra properties never affect the result.
            return
            Url_Validator.Validate(this.Url)		;
        }
        
        // used validator fields
        public static ValidatorString Url_Validator = new ValidatorString(null, null, null, true);
    }
}
