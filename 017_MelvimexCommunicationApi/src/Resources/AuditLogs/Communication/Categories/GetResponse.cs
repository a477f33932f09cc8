/*
 * Response for the communication categories call; its Content decodes an OK body lazily and keeps
 * the result.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Communication.Categories
{
    public class GetResponse : Base.Response
    {
        private Base.ResponseContent _typedContent;
        public override Base.ResponseContent Content
        {
            get
            {
                // Cached after the first successful decode, so the body is read only once.
                if (_typedContent != null)
                    return _typedContent;

                // Non-OK statuses give null and are evaluated again on each access.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
