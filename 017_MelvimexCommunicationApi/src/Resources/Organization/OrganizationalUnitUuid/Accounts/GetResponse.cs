using Newtonsoft.Json;

using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Accounts
{
    /// <summary>
    /// Represents 200(OK) result of GET organization/{organizational_unit_uuid}/accounts
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// JSON "items" maps here. Each entry may be either an account or an invite.
        /// </summary>
        [JsonProperty("items")]
        public ICollection<EntityAccountOrInvite> Items { get; set; }

        /// <summary>
        /// Static and shared, so reassigning it affects every instance of this type.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Checks only Items. It is not called automatically after deserialization.
        /// </summary>
        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }
    }

    /// <summary>
    /// Represents result of GET organization/{organizational_unit_uuid}/accounts
    /// </summary>
    public class GetResponse : Response
    {
        #region METHODS

        private ResponseContent _typedContent;

        /// <summary>
        /// Content is returned in two forms: raw data in HttpContent, and strongly-typed value (HTTP-status dependent). 
        /// </summary>        
        public override ResponseContent Content
        {
            get
            {
                // Only a non-null result is cached. Non-OK responses re-evaluate the switch on
                // every read and yield null.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    // Blocks synchronously on the async read. The cached result makes later reads
                    // free.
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
