/*
 * Result of listing SMTP credentials that deserializes an OK body into GetOKContent on first
 * access and keeps it.
 */
#pragma warning disable

using Newtonsoft.Json;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials
{
    
    public class GetResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // A cached object is returned at once; non-OK statuses leave the cache null, so
                // each access runs the switch again.
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                switch (StatusCode)
                {
                  case HttpStatusCode.OK:
                    // Waits synchronously on ReadAsAsync, blocking the caller until the raw
                    // content is read and parsed.
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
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
