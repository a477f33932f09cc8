/*
 * Request body for finalising a draft: the draft, an optional download grant token, and any extra
 * members the caller adds through AdditionalProperties. Just before Json.NET writes the object,
 * the extra members are copied into the extension dictionary and emitted next to draft and
 * downloadGrantToken.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize
{
    public partial class PostRequestParameter 
    {
        [Newtonsoft.Json.JsonProperty("draft")]
        public Melvimex.Communication.Api.Models.ConversationDraftRequest Draft { get; set; }

        /// <summary>
        /// Left out of the JSON when null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("downloadGrantToken", Required = Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DownloadGrantToken { get; set; }

        private System.Collections.Generic.Dictionary<string, object> _additionalProperties;


        /// <summary>
        /// Json.NET reads and writes unknown members through this private dictionary, and the
        /// callbacks below keep it in step with AdditionalProperties.
        /// </summary>
        [Newtonsoft.Json.JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties_ { get; set; }

        /// <summary>
        /// On read, unknown members are copied into a new public dictionary.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties_ != null)
            {                                    
                AdditionalProperties = _additionalProperties_.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// On write, the caller's entries are copied in. If AdditionalProperties is null, whatever
        /// the private dictionary already held is written instead.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
            {
                _additionalProperties_ = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [Newtonsoft.Json.JsonIgnore]
        public System.Collections.Generic.Dictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties; }
            set { _additionalProperties = value; }
        }

        public static Melvimex.Communication.Api.Base.ValidatorBase Draft_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        /// <summary>
        /// The pattern accepts two shapes: three dot-separated segments, the first starting with
        /// eyJ; or Z followed by three dot-separated digit groups and a final segment.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString DownloadGrantToken_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", false);

        /// <summary>
        /// The result depends on Draft alone; the token pattern is not applied by this method.
        /// </summary>
        public bool Validate()
        {
            return Draft_Validator.Validate(this.Draft);
        }
    }
}
