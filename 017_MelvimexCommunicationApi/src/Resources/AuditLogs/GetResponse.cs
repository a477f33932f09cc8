/*
 * Holds the organization audit-log reply and decodes an OK body into GetOKContent on the first
 * read of Content.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs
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

                // Any status other than OK leaves Content null.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        // Waits synchronously on the async read, and keeps the parsed object for
                        // later calls.
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
