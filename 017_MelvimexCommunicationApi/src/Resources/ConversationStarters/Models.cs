/*
 * Models the PUT exchange on conversation starters: a request holding a single token, and a 200
 * body returning conversation and share identifiers, a first-message flag, and the contact's email
 * and optional name. PutResponse deserializes that body on the first read of Content, only for
 * status 200, and keeps the result.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.ConversationStarters
{
    public class PutOKContent : ResponseContent
    {
        [JsonProperty("conversationId")]
        public string ConversationId { get; set; }

        [JsonProperty("firstMessage")]
        public bool FirstMessage { get; set; }

        [JsonProperty("shareId")]
        public string ShareId { get; set; }

        [JsonProperty("shareToken")]
        public string ShareToken { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("fullName", NullValueHandling = NullValueHandling.Ignore)]
        public string FullName { get; set; }
        
        public static ValidatorString ConversationId_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorBase FirstMessage_Validator = new ValidatorBase(true);
        public static ValidatorString ShareId_Validator = new ValidatorString(null, null, null, true);
        /// <summary>
        /// Accepts either of two shapes: three dot-separated runs of letters, digits, -, _ and +
        /// after a fixed three-character prefix, or a Z followed by three dot-separated digit
        /// groups and a final segment that may also contain /.
        /// </summary>
        public static ValidatorString ShareToken_Validator = new ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);
        public static ValidatorString Email_Validator = new ValidatorString(255, null, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
        public static ValidatorString FullName_Validator = new ValidatorString(255, null, null, false);
        
        /// <summary>
        /// FullName is the one property left out; the other five must all pass for the result to be
        /// true.
        /// </summary>
        public bool Validate()
        {
            return 
              ConversationId_Validator.Validate(this.ConversationId) &&
              FirstMessage_Validator.Validate(this.FirstMessage) &&
              ShareId_Validator.Validate(this.ShareId) &&
              ShareToken_Validator.Validate(this.ShareToken) &&
              Email_Validator.Validate(this.Email);
        }
	}

	public class PutRequestParameter
	{
        [JsonProperty("token")]
		public string Token { get; set; }

        
        /// <summary>
        /// Uses the same two-alternative pattern as ShareToken in PutOKContent.
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);
        
        public bool Validate()
        {
            return 
              Token_Validator.Validate(this.Token);
        }
	}

	public class PutResponse: Response
	{
		private ResponseContent _typedContent;
		public override ResponseContent Content
		{
			get
			{
				if (_typedContent != null)
					return _typedContent;
				// Reads RawContent synchronously; a non-200 status leaves both Content and
				// ContentOK null.
				if (StatusCode == HttpStatusCode.OK)
					_typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
				return _typedContent;
			}
		}

		public virtual PutOKContent ContentOK { get { return Content as PutOKContent; } }
	}
}
