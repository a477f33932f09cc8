/*
 * Turns the push token GET reply into GetOKContent on first access when the status is 200, and
 * caches it. Other statuses give null.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Notifications.Push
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
                        // Waits synchronously for the body to be read and deserialized, blocking
                        // the calling thread.
                        this._typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }

                return this._typedContent;
            }
        }

        /// <summary>
        /// Null for any non-200 status or for a body that parses to null.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return this.Content as GetOKContent; } }
    }
}
