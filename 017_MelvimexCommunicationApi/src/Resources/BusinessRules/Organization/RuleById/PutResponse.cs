/*
 * Wraps the raw reply of a business rule PUT and parses the body into PutOKContent on first
 * access, only when the status is 200 OK.
 */
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.BusinessRules.Organization.RuleById
{
    public class PutResponse : Response
    {
        #region class PutResponse

        private ResponseContent _typedContent = null;

        public override ResponseContent Content
        {
            get
            {
                // A cached parse is returned as is; non-OK statuses cache nothing, so each access
                // yields null again.
                if (_typedContent != null) { return _typedContent; }

                switch (StatusCode)
                {
                    // Blocks the calling thread until the body is read and deserialized.
                    case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<PutOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
                }
                return _typedContent;
            }
        }
        public virtual PutOKContent ContentOK { get { return Content as PutOKContent; } }

        #endregion // class PutResponse
    }
}
