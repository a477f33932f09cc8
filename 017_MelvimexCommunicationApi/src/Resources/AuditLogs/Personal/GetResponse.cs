/*
 * Wraps the personal audit-log reply and decodes an OK body into GetOKContent on first access to
 * Content.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Personal
{
    public class GetResponse : Base.Response
    {
        private Base.ResponseContent _typedContent;
        public override Base.ResponseContent Content
        {
            get
            {
                // Later reads return the cached object without touching RawContent again.
                if (_typedContent != null)
                    return _typedContent;

                // Only OK is mapped; any other status leaves Content null.
                switch (StatusCode)
                {
                    case HttpStatusCode.OK:
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null for every status except OK.
        /// </summary>
        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
