/*
 * Describes one legal document as a type plus a URI and validates both declared properties.
 * Unknown JSON properties are kept across a round trip through the private extension dictionary
 * and the two serialization callbacks.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    public class LegalDocument
    {
        /// <summary>
        /// The ELegalDocumentType members carry EnumMember names such as "PrivacyStatement".
        /// Reading and writing this property goes through TolerantStringEnumConverter rather than
        /// the default enum handling.
        /// </summary>
        [JsonProperty("legalDocumentType")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ELegalDocumentType LegalDocumentType { get; set; }

        [JsonProperty("uri")]
        public string Uri { get; set; }

        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                // This runs before writing, so extra properties added to AdditionalProperties
                // after reading appear in the output JSON.
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public static ValidatorBase LegalDocumentType_Validator = new ValidatorBase(true);
        public static ValidatorString Uri_Validator = new ValidatorString(null, null, null, true);

        public bool Validate()
        {
            return 
                LegalDocumentType_Validator.Validate(LegalDocumentType)
                && Uri_Validator.Validate(Uri);
        }
    }
}
