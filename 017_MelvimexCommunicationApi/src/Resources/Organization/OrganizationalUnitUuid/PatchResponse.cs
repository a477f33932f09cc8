/*
 * Wraps the reply to an organizational-unit update. Only a 409 Conflict body is parsed, into
 * PatchConflictContent, on first access to Content. A successful reply yields null and leaves its
 * body in RawContent.
 */
using System.Net.Http;
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
{
    public class PatchResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // Once a conflict body is parsed, later reads reuse it instead of reading
                // RawContent again.
                if (_typedContent != null) return _typedContent;


                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.Conflict:
                        // Blocks the caller until the body is read and parsed. Any status other
                        // than 409 leaves Content null.
                        _typedContent = this.RawContent.ReadAsAsync<PatchConflictContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// Null unless the reply was a 409 that parsed into PatchConflictContent.
        /// </summary>
        public virtual PatchConflictContent ContentConflict { get { return this.Content as PatchConflictContent; } }
    }
} // Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
