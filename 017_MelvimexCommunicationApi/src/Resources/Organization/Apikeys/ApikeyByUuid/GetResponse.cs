/*
 * Wraps the reply to the single-key GET and turns a 200 body into GetOKContent on first access.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys.ApikeyByUuid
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
                // Only a non-null result is cached. For other statuses the switch runs again on
                // each access and returns null.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                        {
                            case HttpStatusCode.OK:
                                // Blocks the caller until the body is read and parsed. With
                                // ResponseHeadersRead, this is where the body is downloaded.
                                _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                                break;
                        }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null unless the status was 200.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return Content as GetOKContent; } }

    }
}
