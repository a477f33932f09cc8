/*
 * Models named content with its content type and keeps any JSON keys it does not map. Newtonsoft
 * gathers unknown keys into the private extension dictionary. The deserialized callback copies
 * them into the public AdditionalProperties, and the serializing callback copies them back so they
 * are written out again. Validate requires all three strings in order.
 */
namespace Melvimex.Communication.Api.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
	using Newtonsoft.Json;

    public class CommonMetadata 
    {    
        [Newtonsoft.Json.JsonProperty("contentType", Required = Newtonsoft.Json.Required.Default)]
        public string ContentType { get; set; }
    
        [Newtonsoft.Json.JsonProperty("name", Required = Newtonsoft.Json.Required.Default)]
        public string Name { get; set; }
    
        [Newtonsoft.Json.JsonProperty("content", Required = Newtonsoft.Json.Required.Default)]
        public string Content { get; set; }

        /// <summary>
        /// Hidden from the serializer so the unknown keys are not written twice. They reach JSON
        /// only through the private extension property.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Dictionary<string, Object> AdditionalProperties
        {
            get;
            set;
        }
    
        [Newtonsoft.Json.JsonExtensionData]
        private Dictionary<string, Object> _additionalProperties
        {
            get;
            set;
        }  
		[System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                // Copies into a new dictionary, so later edits to AdditionalProperties don't touch
                // the extension dictionary until the next serialization. The source is itself a
                // dictionary, so ToDictionary can't meet a duplicate key.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // When AdditionalProperties is null, the extension dictionary keeps whatever it
            // already held.
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
    
        public bool Validate()
        {
            return ContentType_Validator.Validate(this.ContentType) && Name_Validator.Validate(Name) && Content_Validator.Validate(Content);
        }
        public static Melvimex.Communication.Api.Base.ValidatorString ContentType_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        default(int?),
        null,
        true
        );
        public static Melvimex.Communication.Api.Base.ValidatorString Name_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        255,
        default(int?),
        null,
        true
        );
        /// <summary>
        /// Bounds are 42000000 and 0, far wider than the 255 used for ContentType and Name.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString Content_Validator = new Melvimex.Communication.Api.Base.ValidatorString(
        42000000,
        0,
        null,
        true
        );
    }
}
