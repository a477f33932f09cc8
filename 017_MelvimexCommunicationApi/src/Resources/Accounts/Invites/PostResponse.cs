/*
 * Wraps the reply to an invites POST and turns a 200 body into PostOKContent once, caching it.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Formatting;
using Melvimex.Communication.Api;

namespace Melvimex.Communication.Api.Resources.Accounts.Invites
{
    /// <summary>
    /// Invite
    /// </summary>
    public  class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        /// <summary>
        ///  (status:200)
        /// </summary>
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                if (this._typedContent != null)
                {
                    return this._typedContent;
                }
                else
                {
                    // Any other status leaves the cache empty, so Content returns null on every
                    // read.
                    if (this.StatusCode == HttpStatusCode.OK) {
                        // GetResult blocks the caller until the body is read and rethrows any read
                        // or deserialization error.
                        this._typedContent = this.RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    return this._typedContent;
                } 
            }
        }
        /// <summary>
        /// as returns null instead of throwing when Content is null.
        /// </summary>
        public virtual PostOKContent  ContentOK { get { return this.Content as PostOKContent; } }
    }
}
