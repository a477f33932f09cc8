using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Accounts
{
    /// <summary>
    /// Represents result of PATCH organization/{organizational_unit_uuid}/accounts
    /// </summary>
    public class PatchResponse : Response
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
                // Only a non-null result is cached, so non-OK responses re-check the status on
                // every read and return null.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    // Only 200 is parsed, into PatchOKContent with its updated and notUpdated
                    // lists. Any other status leaves Content null.
                    case HttpStatusCode.OK: _typedContent = RawContent.ReadAsAsync<PatchOKContent>().ConfigureAwait(false).GetAwaiter().GetResult(); break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Shortcut to access strongly-typed value as <see cref="PatchOKContent"/> (same as cast to Content type)
        /// </summary>
        public virtual PatchOKContent ContentOK => Content as PatchOKContent;

        #endregion METHODS
    }
}
