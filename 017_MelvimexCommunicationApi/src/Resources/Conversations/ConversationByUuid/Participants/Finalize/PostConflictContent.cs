/*
 * Model for a conflict body from finalizing: a validity flag for the draft plus optional lists of
 * violations and classifications.
 */
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Finalize
{
    ///<summary>
    /// At least one of the recipients is violating the policies
    ///</summary>
    public class PostConflictContent: ResponseContent
    {
        [JsonProperty("validDraft")]
        public bool ValidDraft { get; set; }
        /// <summary>
        /// A JSON null or missing field leaves the list null, so callers must null-check it before
        /// iterating.
        /// </summary>
        [JsonProperty("violations", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<Violation> Violations { get; set; }
        [JsonProperty("classifications", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<EntitySystemClassification> Classifications { get; set; }
        public static ValidatorBase ValidDraft_Validator = new ValidatorBase(true);
        public static ValidatorArray Violations_Validator = new ValidatorArray(null, null, false, false);
        public static ValidatorArray Classifications_Validator = new ValidatorArray(null, null, false, false);
        
        public bool Validate()
        {
            // Only ValidDraft is checked. The two list validators above are declared but are not
            // part of this result.
            return ValidDraft_Validator.Validate(this.ValidDraft);
        }
    }
}
