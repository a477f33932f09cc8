/*
 * Wraps the reply to the key-list GET and parses a 200 body into GetOKContent once, on first
 * access of Content.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys
{
    /// <Summary>
    /// HTTP Response Messages for Get
    /// </Summary>
    public class GetResponse: Response
    {
        private ResponseContent _typedContent;
        public override ResponseContent Content
        {
            get
            {
                // Null results aren't cached, so non-200 replies re-run the switch on each access
                // and stay null.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                        {
                            case HttpStatusCode.OK:
                                // Blocks until the body is read. GetResult rethrows a read or
                                // parse failure directly, not wrapped in AggregateException.
                                _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                        }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

    }
}
