/*
 * Holds the 409 body returned when a draft cannot be finalised: a validDraft flag plus optional
 * lists of violations and classifications. PostResponse deserialises it only for a Conflict
 * status.
 */
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Draft.Finalize
{
    public partial class PostConflictContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// This is a plain bool, so a missing validDraft reads as false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("validDraft")]
        public bool ValidDraft { get; set; }

        /// <summary>
        /// Both lists are left out when written as null and stay null when the JSON holds null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("violations", Required = Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.Violation> Violations { get; set; }

        [Newtonsoft.Json.JsonProperty("classifications", Required = Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntitySystemClassification> Classifications { get; set; }


        public static Melvimex.Communication.Api.Base.ValidatorBase ValidDraft_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorArray Violations_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);
        public static Melvimex.Communication.Api.Base.ValidatorArray Classifications_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, false);

        /// <summary>
        /// The result depends on ValidDraft alone; the two list validators are not applied.
        /// </summary>
        public bool Validate()
        {
            return ValidDraft_Validator.Validate(ValidDraft);
        }
    }
}
