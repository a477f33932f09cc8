/*
 * Holds the JSON body returned by a successful document PUT: the document id, an optional version
 * id, and any other members kept in a side dictionary. Json.NET collects unknown JSON members into
 * a private extension-data dictionary. That dictionary is copied to the public one after
 * deserialization and copied back before serialization.
 */
namespace Melvimex.Communication.Api.Resources.Nest.DocumentById
{
    using System = global::System;
    using Newtonsoft = global::Newtonsoft;
    using System.Linq;
    
    public class PutOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        [Newtonsoft.Json.JsonProperty("documentId")]
        public string DocumentId { get; set; }
        /// <summary>
        /// When serializing, a null version id is left out of the JSON instead of being written as
        /// null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("documentVersionId", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DocumentVersionId { get; set; }

        

        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties { get; set; }
        /// <summary>
        /// Json.NET fills this with every JSON member that matches no declared property.
        /// </summary>
        [Newtonsoft.Json.JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties
        {
            get;
            set;
        }
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            if (_additionalProperties != null)
            {
                // ToDictionary builds a new dictionary, so later edits to AdditionalProperties do
                // not change this one; the values themselves are the same references.
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);;
            }
        }
        [System.Runtime.Serialization.OnSerializing]
        private void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);;
            }
        }


        public static Melvimex.Communication.Api.Base.ValidatorString DocumentId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null,null,null, true);
        public static Melvimex.Communication.Api.Base.ValidatorString DocumentVersionId_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null,null,null, false);

        
        /// <summary>
        /// Checks DocumentId alone with its validator.
        /// </summary>
        public bool Validate()
        {
    
            return DocumentId_Validator.Validate(DocumentId);
        }
    }
}
