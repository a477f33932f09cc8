/*
 * Parses the 200 body of a multipart PUT: a parts count, a part size, and any other JSON members,
 * which are kept in AdditionalProperties.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Linq;
using System.Web;
using Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart;
using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;
using System.Runtime.Serialization;

#pragma warning disable CS1591

namespace Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Multipart
{
    public class PutOKContent : ResponseContent
    {
        [JsonProperty("parts")]
        public long Parts { get; set; }
        [JsonProperty("partSize")]
        public double PartSize { get; set; }
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        /// <summary>
        /// Newtonsoft.Json fills this private map with JSON members that match no declared
        /// property, and writes them back out when serializing.
        /// </summary>
        [JsonExtensionData]
        Dictionary<string, object> _additionalProperties
        {
            get;
            set;
        }
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // Copies into a new dictionary, so later edits to AdditionalProperties do not reach
            // the private map until the next serialization.
            if (_additionalProperties != null) AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        [OnSerializing]
        void OnSerializing(StreamingContext context)
        {
            // Copies back so that values added to AdditionalProperties are emitted; a null public
            // map leaves the private one as it was.
            if (AdditionalProperties != null) _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }
        public static ValidatorNumber Parts_Validator = new ValidatorNumber(null, 10000F, false, 1F, false, true);
        public static ValidatorNumber PartSize_Validator = new ValidatorNumber(null, 5368709120, false, 1F, false, true);
        public bool Validate()
        {
            return Parts_Validator.Validate(Parts) && PartSize_Validator.Validate(PartSize);
        }
        public PutOKContent()
        {
        }

    }
}
