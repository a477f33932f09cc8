/*
 * Wraps the reply of DownloadResourceType.Get. A 200 OK body is turned into a GetOKContent the
 * first time Content is read and cached for later reads.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.Multifactor.Backupcodes.Download
{
    #region Usings

    #endregion

    /// <summary>
    /// Response of DownloadResourceType.Get
    /// </summary>
    public class GetResponse : Response
    {
        #region Properties

        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // The cache is checked first, so the content stream is read at most once after a
                // successful parse.
                if (_typedContent != null)
                {
                    return _typedContent;
                }

                switch (StatusCode)
                {
                    case HttpStatusCode e when e == HttpStatusCode.OK:
                        {
                            // This blocks the calling thread until the body is read. ReadAsAsync
                            // picks a formatter from the response content type.
                            _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                            return _typedContent;
                        }
                    default:
                        // Any other status yields null, because _typedContent had to be null to
                        // reach this point.
                        return _typedContent;
                }
            }
        }

        #endregion

        #region Convenience getters

        public virtual GetOKContent ContentOK
        {
            // This is null for statuses other than OK, because casting a null Content with "as"
            // gives null.
            get { return this.Content as GetOKContent; }
        }
        #endregion
    }
}
