using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.NetworkRangeRestriction
{
    /// <summary>
    /// Represents result of GET organization/network_range_restriction
    /// </summary>
    public class GetResponse : Response
    {
        #region METHODS

        /// <summary>
        /// Holds the parsed 200 body once it has been read.
        /// </summary>
        private ResponseContent _typedContent;

        /// <summary>
        /// Content is returned in two forms: raw data in HttpContent, and strongly-typed value (HTTP-status dependent). 
        /// </summary>        
        public override ResponseContent Content
        {
            get
            {
                // Only a non-null result is cached. Non-OK responses return null on every read.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    // Blocks on the async read. Any status other than 200 leaves Content null.
                    case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Shortcut to access strongly-typed value as <see cref="GetOKContent"/> (same as cast to Content type)
        /// </summary>
        public virtual GetOKContent ContentOK => Content as GetOKContent;

        #endregion METHODS
    }
}
