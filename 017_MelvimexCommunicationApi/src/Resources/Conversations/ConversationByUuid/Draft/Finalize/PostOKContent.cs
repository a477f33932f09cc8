/*
 * Holds the 200 body of a successful finalisation: the message id, the message itself when
 * present, and every other JSON member, kept as AdditionalProperties. Json.NET fills the private
 * extension dictionary while reading. The two serialisation callbacks copy that dictionary to and
 * from the public one, so callers only ever see AdditionalProperties.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize
{
    public partial class PostOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// This is a plain long, so a missing messageId reads as 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("messageId")]
        public long MessageId { get; set; }

        [Newtonsoft.Json.JsonProperty("message", Required = Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public Melvimex.Communication.Api.Models.ConversationMessageResponse Message { get; set; }

        private System.Collections.Generic.Dictionary<string, object> _additionalProperties;


        /// <summary>
        /// Unknown members land here. For {"messageId":5,"x":1}, MessageId becomes 5 and this
        /// dictionary holds x.
        /// </summary>
        [Newtonsoft.Json.JsonExtensionData]
        private System.Collections.Generic.Dictionary<string, object> _additionalProperties_ { get; set; }

        /// <summary>
        /// Copies into a new dictionary, so later edits to AdditionalProperties leave the private
        /// one unchanged until the next serialisation.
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
        /// Copies the public dictionary back just before writing, so its entries are written as
        /// extra JSON members. When AdditionalProperties is null, the private dictionary keeps what
        /// it had.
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

        public static Melvimex.Communication.Api.Base.ValidatorNumber MessageId_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(null, null, false, null, false, true);
        public static Melvimex.Communication.Api.Base.ValidatorBase Message_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(false);

        public bool Validate()
        {
            // Only MessageId is checked; the Message validator is not applied here.
            return MessageId_Validator.Validate(MessageId);
        }
    }
}
