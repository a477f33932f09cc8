/*
 * Carries an HTTP response's status, reason phrase, raw headers and content, plus an OK check and
 * a typed-content hook.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;

namespace Melvimex.Communication.Api.Base
{
    public class Response
    {
        #region Properties
        public string ReasonPhrase { get; set; }

        public HttpResponseHeaders RawHeaders { get; set; }

        public HttpContent RawContent { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// True only for status 200; other success codes such as 201 or 204 give false.
        /// </summary>
        public bool IsOK => StatusCode == HttpStatusCode.OK;

        public virtual ResponseContent Content => null;
        #endregion 
    }
}
