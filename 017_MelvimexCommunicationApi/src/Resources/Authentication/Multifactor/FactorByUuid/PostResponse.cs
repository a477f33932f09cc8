/*
 * Wraps the reply of FactorByUuidResourceType.Post. A 200 OK body becomes a PostOKContent holding
 * wasBackupCode, scope and mfa_required the first time Content is read, and the result is cached.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.FactorByUuid
{
    #region Usings

    #endregion

    /// <summary>
    /// Response of FactorByUuidResourceType.Post
    /// </summary>
    public class PostResponse : Response
    {
        #region Properties

        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // Once parsed, the cached object is returned and RawContent is not read again.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case HttpStatusCode e when e == HttpStatusCode.OK:
                        {
                            // This blocks until the body has been read; the formatter is chosen
                            // from the response content type.
                            _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            return _typedContent;
                        }
                    default:
                        // Statuses other than OK return null, because the cache was empty here.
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
