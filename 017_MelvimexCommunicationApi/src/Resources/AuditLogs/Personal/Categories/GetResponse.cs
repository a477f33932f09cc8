/*
 * Reply of the personal categories call; Content turns an OK body into GetOKContent once and
 * caches it.
 */
using System.Net;
using System.Net.Http;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Personal.Categories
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

                // Other statuses return null each time, since nothing is cached for them.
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
