/*
 * Result of the caller's membership GET; Content parses the body as GetOKContent once, on first
 * access and for status 200 only, and caches it in _typedContent.
 */
using System.Net;
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Me
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;
        /// <summary>
        /// Overrides the base Content so that reading it triggers deserialization.
        /// </summary>
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent; // Typed content already parsed before

                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); // Synchroon wachten tot de call is voltooid en het antwoord gelezen!
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Uses an as-cast, so any non-200 response yields null rather than an exception.
        /// </summary>
        public virtual GetOKContent ContentOK
        {
            get
            {
                return this.Content as GetOKContent;
            }
        }

    }
}
