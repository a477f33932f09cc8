/*
 * Request body for the draft metadata call: the draft, an optional download grant token, optional
 * file information, and extra members supplied by the caller. The extra members pass through the
 * same copy-on-read and copy-on-write callbacks as the finalise request, so AdditionalProperties
 * is the dictionary callers should edit.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata
{
    public partial class PostRequestParameter 
    {
        [Newtonsoft.Json.JsonProperty("draft")]
        public Melvimex.Communication.Api.Models.ConversationDraftRequest Draft { get; set; }

        /// <summary>
        /// Left out of the JSON when null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("downloadGrantToken", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DownloadGrantToken { get; set; }

        /// <summary>
        /// Also left out when null, so a request without file details sends only draft and the
        /// token.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("filesInfo", NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.CommonFileInfo> FilesInfo { get; set; }

        private System.Collections.Generic.Dictionary<string, object> _additionalProperties;


        /// <summary>
        /// Json.NET reads and writes members it does not recognise through this private dictionary.
        /// </summary>
        [Newtonsoft.Json.JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties_ { get; set; }

        /// <summary>
        /// After reading, the unknown members are copied into a new AdditionalProperties
        /// dictionary. Later edits there do not affect this one until the next write.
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
        /// Before writing, the caller's entries are copied in. A null AdditionalProperties leaves
        /// the previous contents to be written.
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
        /// Same two-shape pattern as the finalise request: three dot-separated segments starting
        /// with eyJ, or Z with three digit groups and a final segment.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorString DownloadGrantToken_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", false);
        public static Melvimex.Communication.Api.Base.ValidatorArray FilesInfo_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(50, 0, true, false);

        /// <summary>
        /// Only Draft decides the result; the token pattern and the FilesInfo validator are not
        /// applied here.
        /// </summary>
        public bool Validate()
        {
            return Draft_Validator.Validate(this.Draft);
        }
    }
}
