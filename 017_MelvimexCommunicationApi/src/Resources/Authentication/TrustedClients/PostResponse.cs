/*
 * Wraps the raw reply of a trusted-clients POST and parses the body into PostOKContent on first
 * access, only when the status is 200 OK.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    public class PostResponse : Response
    {
        #region class PostResponse

        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // A cached parse is returned as is; for non-OK statuses nothing is cached, so each
                // access returns null again.
                if (_typedContent != null) { return _typedContent; }

                switch (StatusCode)
                {
                    // Blocks the calling thread until the body is read and deserialized.
                    case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
                }
                return _typedContent;
            }
        }
        public virtual PostOKContent ContentOK { get { return Content as PostOKContent; } }

        #endregion // class PostResponse
    }
}
