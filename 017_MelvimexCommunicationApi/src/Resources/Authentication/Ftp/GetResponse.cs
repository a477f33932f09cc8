/*
 * Parses the FTP GET reply into a typed body the first time Content is read and caches it for
 * later reads.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Ftp
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;

                // Only 200 OK is parsed, as GetOKContent; for any other status nothing is cached
                // and Content returns null.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body has been read and deserialized.
                        var result = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        _typedContent = result;
                        break;
                    default:
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null unless the status was 200.
        /// </summary>
        public virtual GetOKContent ContentOK  => Content as GetOKContent;
    }
}
