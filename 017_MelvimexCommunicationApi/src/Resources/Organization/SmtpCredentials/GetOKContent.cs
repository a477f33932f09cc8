/*
 * List of SMTP credentials returned by a successful GET, with unknown JSON properties kept aside
 * in a dictionary.
 */
#pragma warning disable

using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System.Linq;
using Melvimex.Communication.Api.Models;
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials
{
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        
        [JsonProperty("items")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntitySmtpCredentials> Items { get; set; }
            
        [JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }
        
        /// <summary>
        /// Newtonsoft fills this with JSON members that match no declared property; the two hooks
        /// below copy it to and from the public dictionary.
        /// </summary>
        [JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties { get; set; }
        
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                // Copies into a new dictionary, so later edits to AdditionalProperties reach the
                // JSON only through OnSerializing; a null source leaves the public dictionary
                // unchanged.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }
        
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public bool Validate()
        {
            var result = true;
            
            // &= keeps every check running; with a single validator the result is just that
            // validator's verdict.
            result &= Items_Validator.Validate(Items);
            return result;
        }

        
        public static Melvimex.Communication.Api.Base.ValidatorArray Items_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
    }
}
