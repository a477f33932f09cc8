/*
 * Models the reply to recipient validation. PutOKContent holds whether the draft is valid, plus
 * optional violations and classifications. PutResponse parses a 200 body into it on the first
 * read.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Conversations.ConversationByUuid.Participants.Validation
{
    public class PutOKContent: ResponseContent
    {
        [JsonProperty("validDraft")]
        public bool ValidDraft { get; set; }
        /// <summary>
        /// A null or missing list stays null after reading, so callers must check it before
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
            // Only the ValidDraft flag is consulted, and as a bool it always holds a value.
            return ValidDraft_Validator.Validate(this.ValidDraft);
        }
    }

    public class PutResponse : Response
    {

        /// <summary>
        /// Per-instance cache, so each response parses its own body at most once.
        /// </summary>
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                if(_typedContent != null)
                    return _typedContent;

                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Waits synchronously on the read. For other statuses Content returns
                        // null, and ContentOK casts that to null.
                        _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual PutOKContent ContentOK { get { return Content as PutOKContent; } }

    }
}
