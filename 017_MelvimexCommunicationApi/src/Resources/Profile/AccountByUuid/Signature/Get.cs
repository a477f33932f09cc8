/*
 * Models the 200 reply for reading an account's signature and decodes it on demand. Both content
 * and contextType are optional and left out of JSON when null, and Validate always returns true,
 * so no field here is checked. GetResponse parses RawContent into GetOKContent on the first read
 * of Content when the status is 200, keeps it, and returns null for every other status.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid.Signature
{
    using Melvimex.Communication.Api.Base;
    public class GetOKContent : ResponseContent
    {
        public static ValidatorString Content_Validator = new ValidatorString(null, null, null, false);

		[JsonProperty("content", NullValueHandling = NullValueHandling.Ignore)]
		public string Content { get; set; }

        public static ValidatorBase ContextType_Validator = new ValidatorBase(false);

		[JsonProperty("contextType", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
		public ESignatureContextType? ContextType { get; set; }
		public bool Validate()
		{
			return true;
		}

    }

    public class GetResponse : Response
    {
        private ResponseContent _typedContent;
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                else
                {
                    // Only 200 is decoded; any other code leaves the cache null and repeats this
                    // check on each read.
                    switch (this.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        {
                            // GetResult blocks until the body is deserialized; later reads return
                            // the cached object without touching RawContent again.
                            _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            break;
                        }
                        default:
                        {
                            break;
                        }
                    }
                }

                return _typedContent;
            }
        }


        public virtual GetOKContent ContentOK => this.Content as GetOKContent;

    }
}
