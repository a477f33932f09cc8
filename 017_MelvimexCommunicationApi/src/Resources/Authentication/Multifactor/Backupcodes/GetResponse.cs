/*
 * Wraps the reply of BackupcodesResourceType.Get. A 200 OK body is deserialized into a
 * GetOKContent, holding authcodes and creationTime, on first access and cached.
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
    /// Response of BackupcodesResourceType.Get
    /// </summary>
    public class GetResponse : Response
    {
        #region Properties

        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // A cached result is returned without touching RawContent again.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case HttpStatusCode e when e == HttpStatusCode.OK:
                        {
                            // This blocks until the body is read; the formatter is chosen from the
                            // response content type.
                            _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            return _typedContent;
                        }
                    default:
                        // Any other status returns null, since the cache was empty to get here.
                        return _typedContent;
                }
            }
        }

        #endregion

        #region Convenience getters

        public virtual GetOKContent ContentOK
        {
            // This is null unless the status was 200 OK.
            get { return Content as GetOKContent; }
        }

        #endregion
    }
}
