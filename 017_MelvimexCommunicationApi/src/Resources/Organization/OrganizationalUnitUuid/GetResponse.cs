/*
 * Wraps the reply to an organizational-unit read. It turns the raw body into a GetOKContent only
 * for status 200, and only on first access to Content.
 */
using System.Net.Http;
using System.Net;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.ResourceExtensions;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
{
    public class GetResponse : Response
    {
        private ResponseContent _typedContent;

        public override ResponseContent Content
        {
            get
            {
                // After a successful parse, later reads return the cached object without touching
                // RawContent again.
                if (_typedContent != null) return _typedContent;


                switch (StatusCode)
                {
                    case System.Net.HttpStatusCode.OK:
                        // Blocks the calling thread until the body is read and parsed. Any status
                        // other than 200 skips this, so Content stays null.
                        _typedContent = this.RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                        break;
                }
                return _typedContent;
            }
        }

        /// <summary>
        /// The as cast yields null for any reply that was not parsed as GetOKContent, so callers
        /// should check StatusCode or test for null.
        /// </summary>
        public virtual GetOKContent ContentOK { get { return this.Content as GetOKContent; } }
    }
} // Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid
