/*
 * Reply to a member-by-email lookup; Content deserializes the body into this namespace's
 * GetOKContent the first time it is read with status 200, and reuses that object afterwards.
 */
using System.Net;
using System.Net.Http;

using Newtonsoft.Json;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Addressbooks.AddressbookByUuid.Members.EmailByAddress
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent = null;
        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) return _typedContent; // Typed content already parsed before

                // Other statuses fall through the switch with the cache still null, so every
                // access returns null.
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
        /// Typed view of Content; the as-cast gives null instead of throwing.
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
