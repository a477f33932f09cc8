/*
 * Wraps the subscription create GET reply. Content parses RawContent into GetOKContent only for
 * 200 OK and caches the result.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using System.Net;

namespace Melvimex.Communication.Api.Resources.Signup.Subscription.Create
{
    public partial class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null) { return _typedContent; }
                // Any other status, errors included, leaves Content and ContentOK null, and a null
                // cache is re-evaluated on each access.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }
    }
}
