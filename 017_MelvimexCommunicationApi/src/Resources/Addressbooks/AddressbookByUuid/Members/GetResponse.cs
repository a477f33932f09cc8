/*
 * Response to the member list GET; for status 200 it reads the body once into a GetOKContent
 * holding the items and caches it for later reads of Content or ContentOK.
 */
using System.Net;
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Members
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent; // Typed content already parsed before

                // Non-200 replies are never parsed, so their body stays available in RawContent
                // for the caller.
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
