/*
 * Models the body that PutResponse reads for a 202 Accepted reply to the draft validation PUT. It
 * holds a draft-valid flag and optional violation and classification lists, which are omitted from
 * serialized JSON when null.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Validation
{
    public class PutAcceptedContent : ResponseContent
    {

        [JsonProperty("validDraft")]
        public bool ValidDraft {get;set;} 
        [JsonProperty("violations" , NullValueHandling = NullValueHandling.Ignore)]
        
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Violation> Violations {get;set;} 
        [JsonProperty("classifications" , NullValueHandling = NullValueHandling.Ignore)]
        
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntitySystemClassification> Classifications {get;set;} 
        public static ValidatorBase ValidDraft_Validator = new ValidatorBase(false);
        public static ValidatorArray Violations_Validator = new ValidatorArray(null, null, true, true);
        public static ValidatorArray Classifications_Validator = new ValidatorArray(null, null, true, true);

        /// <summary>
        /// Only ValidDraft goes through a validator here; the static array validators are shared
        /// across instances and are not called.
        /// </summary>
        public bool Validate()
        {
            return ValidDraft_Validator.Validate(ValidDraft);

        }
    }
}
