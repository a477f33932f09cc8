/*
 * Wraps the admin GET reply and turns its body into a GetOKContent on first access to Content, but
 * only for status 200; ContentOK gives the same object typed, or null for other statuses.
 */
using System.Net;
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Admin
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent; // Typed content already parsed before

                // Any status other than OK leaves the cache null, so Content returns null and
                // re-checks on each call.
                switch (this.StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); // Synchroon wachten tot de call is voltooid en het antwoord gelezen!
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK
        {
            get
            {
                return this.Content as GetOKContent;
            }
        }

    }
}
