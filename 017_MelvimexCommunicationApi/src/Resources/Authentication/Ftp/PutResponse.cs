/*
 * Converts the FTP PUT reply into a typed body when Content is first read, keeping the result for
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
    public class PutResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;

                // A 200 reply is read as PutOKContent; every other status yields null and leaves
                // nothing cached.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // A synchronous wait on the asynchronous read, so the getter blocks until
                        // the body is deserialized.
                        var result = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        _typedContent = result;
                        break;
                    default:
                        break;
                }

                return _typedContent;
            }
        }

        /// <summary>
        /// Null for any status other than 200.
        /// </summary>
        public virtual PutOKContent ContentOK  => Content as PutOKContent;
    }
}
