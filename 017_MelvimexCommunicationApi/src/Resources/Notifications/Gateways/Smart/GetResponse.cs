/*
 * Turns a Smart Gateway GET reply into typed content. On status 200 the body is parsed as
 * GetOKContent on first access and cached; any other status yields null.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Gateways.Smart
{
    public class GetResponse : Response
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
                        // Blocks the calling thread until the body is read and deserialized.
                        this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return this._typedContent;
            }
        }

        /// <summary>
        /// Null when the status was not 200 or when the body parsed to null.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return this.Content as GetOKContent; } }
    }
}
