/*
 * Result of creating an SMTP credential that parses an OK body into PostOKContent when Content is
 * first read.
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
    
    public class PostResponse : Melvimex.Communication.Api.Base.Response
    {
        private Melvimex.Communication.Api.Base.ResponseContent _typedContent;
        
        public override Melvimex.Communication.Api.Base.ResponseContent Content
        {
            get
            {
                // Cached content is returned directly; other statuses never fill the cache, so
                // Content stays null for them.
                if (_typedContent != null)
                {
                    return _typedContent;
                }
                switch (StatusCode)
                {
                  case HttpStatusCode.OK:
                    _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;
                }

                return _typedContent;
            }
        }

        public virtual PostOKContent ContentOK
        {
            get
            {
                // Null unless the status was OK and the body parsed as PostOKContent.
                return this.Content as PostOKContent;
            }
        }
        
    }

}
