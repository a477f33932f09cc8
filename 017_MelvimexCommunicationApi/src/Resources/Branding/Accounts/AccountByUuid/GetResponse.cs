/*
 * Wraps the raw reply of an account branding GET and parses the body into GetOKContent on first
 * access, only when the status is 200 OK.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources;

namespace Melvimex.Communication.Api.Resources.Branding.Accounts.AccountByUuid
{
    public class GetResponse : Response
    {
        #region class GetResponse

        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // A cached parse is returned as is; non-OK statuses cache nothing, so each access
                // yields null again.
                if (_typedContent != null) { return _typedContent; }

                switch (StatusCode)
                {
                    // Blocks the calling thread until the body is read and deserialized.
                    case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
                }
                return _typedContent;
            }
        }
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

        #endregion // class GetResponse
    }
}
