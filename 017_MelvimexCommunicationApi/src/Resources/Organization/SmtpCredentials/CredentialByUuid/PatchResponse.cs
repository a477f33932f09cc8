/*
 * Result of a credential patch that turns an OK body into PatchOKContent on first access and
 * caches it.
 */
#pragma warning disable

using Newtonsoft.Json;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials.CredentialByUuid
{
    
    public class PatchResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // Only a non-null parse is cached; for statuses other than OK the switch sets
                // nothing, so Content stays null.
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                switch (StatusCode)
                {
                  case HttpStatusCode.OK:
                    // Blocks the calling thread until the body is read and deserialized by the
                    // formatting library's reader.
                    _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                }

                return _typedContent;
            }
        }

        public virtual PatchOKContent ContentOK
        {
            get
            {
                // The as cast gives null for any status other than OK.
                return this.Content as PatchOKContent;
            }
        }
        
    }

}
