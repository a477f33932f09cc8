/*
 * Decodes the categories reply lazily: Content parses an OK body once and caches the result.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Categories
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

                // Only OK is parsed. Other statuses yield null, and since nothing is cached for
                // them they are checked again on each read.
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
        /// Null unless the status was OK.
        /// </summary>
        public virtual GetOKContent ContentOK => Content as GetOKContent;
    }
}
