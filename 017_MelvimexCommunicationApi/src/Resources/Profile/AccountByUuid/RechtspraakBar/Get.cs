/*
 * Models the 200 reply for reading an account's bar value and the reply wrapper that decodes it.
 * GetResponse parses RawContent into GetOKContent on the first read of Content when the status is
 * 200 and caches it. For other statuses, Content and ContentOK give null.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api.Models;


namespace Melvimex.Communication.Api.Resources.Profile.AccountByUuid.RechtspraakBar
{
    using Melvimex.Communication.Api.Base;
    public class GetOKContent : ResponseContent
    {
        public static ValidatorString ObfuscatedBar_Validator = new ValidatorString(255, null, null, true);

		[JsonProperty("obfuscatedBar")]
		public string ObfuscatedBar { get; set; }

        public static ValidatorBase Verified_Validator = new ValidatorBase(true);

		[JsonProperty("verified")]
		public bool Verified { get; set; }
		/// <summary>
		/// Both fields are required; the &amp;&amp; skips the Verified check if the first validator
		/// fails.
		/// </summary>
		public bool Validate()
		{
			return ObfuscatedBar_Validator.Validate(this.ObfuscatedBar) &&
				Verified_Validator.Validate(this.Verified);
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
                    // Non-200 replies get no typed body, and since nothing is cached they are
                    // checked again on each access.
                    switch (this.StatusCode)
                    {
                        case HttpStatusCode.OK:
                        {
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
