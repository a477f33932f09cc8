/*
 * Typed result of the accounts list call: the body is parsed only on the first read of Content,
 * and only for 200 OK, into a collection of items.
 */
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Accounts
{
    using Melvimex.Communication.Api.Base;


    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591

    public class GetOKContent : ResponseContent
    {
        [Newtonsoft.Json.JsonProperty("items")]
        public System.Collections.Generic.ICollection<Melvimex.Communication.Api.Models.EntityAccountOrInvite> Items { get; set; }
    
        /// <summary>
        /// Content never calls this, so callers run it themselves after parsing if they want the
        /// array check.
        /// </summary>
        public bool Validate()
        {
            return
                Items_Validator.Validate(this.Items);
        }
    
        public static Melvimex.Communication.Api.Base.ValidatorArray Items_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
    }

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {           
                // Caches the first parsed body; statuses other than 200 cache nothing, so each
                // read returns null again.
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks the calling thread until ReadAsAsync has read and deserialized
                        // the JSON body.
                        this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
    
                    default:
                    break;
                }

                return this._typedContent;
            }
        }
        /// <summary>
        /// Null for any status other than 200 OK.
        /// </summary>
        public virtual GetOKContent ContentOK => this.Content as GetOKContent;
    }
    #pragma warning restore 1591
}
