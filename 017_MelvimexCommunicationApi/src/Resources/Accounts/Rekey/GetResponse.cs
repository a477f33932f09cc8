/*
 * Typed result of the rekey listing call: on 200 OK the body is parsed once, on the first read of
 * Content, into the collection of account strings under "rekeyableAccounts".
 */
using System.Net;
using System.Net.Http;

namespace Melvimex.Communication.Api.Resources.Accounts.Rekey
{
    using Melvimex.Communication.Api.Base;


    // ReSharper disable RedundantNameQualifier
    #pragma warning disable 1591

    public class GetOKContent : ResponseContent
    {
        [Newtonsoft.Json.JsonProperty("rekeyableAccounts")]
        public System.Collections.Generic.ICollection<string> RekeyableAccounts { get; set; }
    
        /// <summary>
        /// Content does not run this; callers invoke it after parsing if they want the array check.
        /// </summary>
        public bool Validate()
        {
            return
                RekeyableAccounts_Validator.Validate(this.RekeyableAccounts);
        }
    
        public static Melvimex.Communication.Api.Base.ValidatorArray RekeyableAccounts_Validator = new Melvimex.Communication.Api.Base.ValidatorArray(null, null, false, true);
    }

    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;

        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {           
                // A cache hit returns the earlier parse; statuses other than 200 never cache, so
                // they return null each time.
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }

                switch (this.StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Waits synchronously for the JSON read to finish.
                        this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
    
                    default:
                    break;
                }

                return this._typedContent;
            }
        }
        /// <summary>
        /// Null for every status other than 200.
        /// </summary>
        public virtual GetOKContent ContentOK => this.Content as GetOKContent;
    }
    #pragma warning restore 1591
}
