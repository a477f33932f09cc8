/*
 * Unlike the other update replies in this area, this one has a typed body. On status 200 the reply
 * is parsed into PutOKContent on first access and cached.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys.ApikeyByUuid
{
    public class PutResponse : Response
    {
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // Only try once
                if (this._typedContent != null)
                    return this._typedContent;

                switch (StatusCode) 
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread while the updated key record is read and
                        // deserialized.
                        this._typedContent = this.RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return this._typedContent;
            }
        }

        /// <summary>
        /// Null unless the status was 200 and a body was parsed.
        /// </summary>
        public virtual PutOKContent ContentOK { get { return this.Content as PutOKContent; } }
    }
}
