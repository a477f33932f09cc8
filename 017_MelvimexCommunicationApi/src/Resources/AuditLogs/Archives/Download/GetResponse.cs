/*
 * Typed result of the download-token request: a 200 OK body is parsed once, on the first read of
 * Content, into the token and its expiry in seconds.
 */
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Archives.Download
{
    using Melvimex.Communication.Api.Base;


    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591

    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// The value to pass as downloadToken to the archive download call.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("token")]
        public string Token { get; set; }
    
        /// <summary>
        /// Declared long and non-nullable, so a missing key deserializes as 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("tokenExpirySeconds")]
        public long TokenExpirySeconds { get; set; }
    
        /// <summary>
        /// Checks Token first; because of &amp;&amp;, the expiry check is skipped when Token fails.
        /// </summary>
        public bool Validate()
        {
            return
                Token_Validator.Validate(this.Token) &&
                TokenExpirySeconds_Validator.Validate(this.TokenExpirySeconds);
        }
    
        public static Melvimex.Communication.Api.Base.ValidatorString Token_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorNumber TokenExpirySeconds_Validator = new Melvimex.Communication.Api.Base.ValidatorNumber(null, null, false, null, false, true);
    }

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {           
                // Only a successful parse is cached; other statuses return null on every read.
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks until the JSON body is read and deserialized.
                        this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
    
                    default:
                    break;
                }

                return this._typedContent;
            }
        }
        /// <summary>
        /// Null unless the status was 200 OK.
        /// </summary>
        public virtual GetOKContent ContentOK => this.Content as GetOKContent;
    }
    #pragma warning restore 1591
}
