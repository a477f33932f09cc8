/*
 * Gives a user-settings update a typed body. On status 200 the raw body is parsed once into
 * PutOKContent and cached, and ContentOK returns that value cast.
 */
using Melvimex.Communication.Api.Base;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Melvimex.Communication.Api.Resources.Settings.User
{
    public class PutResponse : Response
    {
        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                var result = StatusCode;

                // Statuses other than exactly 200, 201 and 204 included, leave the cache null, so
                // Content and ContentOK return null.
                if (result == HttpStatusCode.OK)
                {
                    _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                }



                return _typedContent;
            }
        }


        public virtual PutOKContent ContentOK
        {
            get { return Content as PutOKContent; }
        }
    }
}
