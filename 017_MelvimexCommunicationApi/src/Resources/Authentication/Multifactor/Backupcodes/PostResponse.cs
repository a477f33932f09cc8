/*
 * Wraps the reply of BackupcodesResourceType.Post. A 200 OK body is deserialized into
 * PostOKContent, holding authcodes and creationTime, when Content is first read, and the result is
 * cached.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes
{
    #region Usings

    #endregion

    /// <summary>
    /// Response of BackupcodesResourceType.Post
    /// </summary>
    public class PostResponse : Response
    {
        #region Properties

        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // A cached result is returned directly, so the body stream is read only once after
                // a successful parse.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case HttpStatusCode e when e == HttpStatusCode.OK:
                        {
                            // This blocks the calling thread until the body has been read and
                            // parsed.
                            _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            return _typedContent;
                        }
                    default:
                        // Statuses other than OK give null, because the cache was empty to get
                        // here.
                        return _typedContent;
                }
            }
        }

        #endregion

        #region Convenience getters

        public virtual PostOKContent ContentOK
        {
            // This is null for any status other than 200 OK.
            get { return Content as PostOKContent; }
        }

        #endregion
    }
}
