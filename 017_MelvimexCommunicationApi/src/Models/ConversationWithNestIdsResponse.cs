using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// ConversationWithNestIdsResponse
    /// </summary>
    public  class ConversationWithNestIdsResponse {
        /// <summary>
        /// Time stamp when Conversation was created
        /// </summary>
        [JsonProperty("created")]
        public DateTimeOffset Created { get; set; }

        /// <summary>
        /// Created is a non-nullable DateTimeOffset. If "created" is missing from the JSON, the
        /// property holds the type's default value, not null.
        /// </summary>
        public static ValidatorBase Created_Validator = new ValidatorBase(true);

        /// <summary>
        /// Unique conversation ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; } = null;

        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Last message sent in a conversation
        /// </summary>
        [JsonProperty("lastMessage")]
        public DateTimeOffset LastMessage { get; set; }

        public static ValidatorBase LastMessage_Validator = new ValidatorBase(true);

        /// <summary>
        /// Subject of the e-mail
        /// </summary>
        [JsonProperty("subject", NullValueHandling = NullValueHandling.Ignore)]
        public string Subject { get; set; } = null;

        public static ValidatorString Subject_Validator = new ValidatorString(255, 0, null, false);

        /// <summary>
        /// Nest File IDs
        /// </summary>
        [JsonProperty("nestIds")]
        public ICollection<string> NestIds { get; set; } = null;

        public static ValidatorArray NestIds_Validator = new ValidatorArray(null, null, false, true);


        /// <summary>
        /// The checks run left to right and short-circuit. After the first failing field, the
        /// remaining validators are not called. Subject is never checked here.
        /// </summary>
        public bool Validate() {
            
            return Created_Validator.Validate(Created) && Id_Validator.Validate(Id) && LastMessage_Validator.Validate(LastMessage) && NestIds_Validator.Validate(NestIds);
            
        }
    }

}
