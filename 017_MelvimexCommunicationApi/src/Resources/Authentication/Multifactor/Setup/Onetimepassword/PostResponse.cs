/*
 * Wraps the reply of the one-time-password setup POST. A 200 OK body becomes a PostOKContent
 * holding the setup fields, such as type, status, secret and qrcode, the first time Content is
 * read, and the result is cached.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Setup.Onetimepassword
{
    #region Usings

    #endregion

    /// <summary>
    /// Response of OnetimepasswordResourceType.Post
    /// </summary>
    public class PostResponse : Response
    {
        #region Properties

        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // A cached result is returned without reading the content stream again.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case HttpStatusCode e when e == HttpStatusCode.OK:
                        {
                            // This blocks the calling thread until the body is read and
                            // deserialized.
                            _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            return _typedContent;
                        }
                    default:
                        // Any status other than OK yields null, since the cache was empty to reach
                        // this point.
                        return _typedContent;
                }
            }
        }

        #endregion

        #region Convenience getters

        public virtual PostOKContent ContentOK
        {
            // This is null unless the status was 200 OK.
            get { return Content as PostOKContent; }
        }

        #endregion
    }
}
