/*
 * Models the JSON body of a conflict reply to the metadata POST. It holds a draft-valid flag plus
 * optional violation and classification lists, which are left out of serialized output when null.
 * The validator fields are static, so every instance shares them.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Metadata
{
    public class PostConflictContent : ResponseContent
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
        /// The result rests on ValidDraft alone, checked through ValidDraft_Validator; the two
        /// collections are not looked at here.
        /// </summary>
        public bool Validate()
        {
            return ValidDraft_Validator.Validate(ValidDraft);

        }
    }
}
