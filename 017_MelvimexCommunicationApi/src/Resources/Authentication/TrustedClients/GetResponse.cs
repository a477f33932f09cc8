/*
 * Wraps the raw reply of a trusted-clients GET and turns the body into GetOKContent on first
 * access, but only when the status is 200 OK.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    public class GetResponse : Response
    {
        #region class GetResponse

        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // A parsed body is returned without reading the content again; for other statuses
                // the field stays null and each access falls through to the switch.
                if (_typedContent != null) { return _typedContent; }

                switch (StatusCode)
                {
                    case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
                }
                return _typedContent;
            }
        }
        /// <summary>
        /// Null whenever the status was not 200 OK.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

        #endregion // class GetResponse
    }
}
