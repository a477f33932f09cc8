/*
 * Wraps the reply of the backup-code content download and, on first read of Content, parses a 200
 * body as GetOKContent and caches it.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication
    .Multifactor.Backupcodes.Download.Content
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

                // Any non-200 status leaves the cache null, so Content returns null each time.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // The getter blocks here until the body has been read and deserialized.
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
        /// Null whenever Content is not a GetOKContent, that is for every non-200 reply.
        /// </summary>
        public virtual GetOKContent ContentOK  => Content as GetOKContent;
    }
}
