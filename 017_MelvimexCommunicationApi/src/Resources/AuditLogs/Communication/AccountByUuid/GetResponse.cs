/*
 * Wraps the account communication-log reply and turns an OK body into GetOKContent on first
 * access.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Communication.AccountByUuid
{
    public class GetResponse : Base.Response
    {
        private Base.ResponseContent _typedContent;
        public override Base.ResponseContent Content
        {
            get
            {
                if (_typedContent != null)
                    return _typedContent;

                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Blocks the calling thread until the body is deserialized, and caches the
                        // result so later reads skip parsing.
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null for any status other than OK.
        /// </summary>
        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
