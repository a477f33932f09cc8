using Newtonsoft.Json;

using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.AssignableAccounts
{
    /// <summary>
    /// Represents 200(OK) result of GET organization/{organizational_unit_uuid}/assignable_accounts
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// JSON "items" maps here. A missing or null array leaves this property null, and Validate
        /// then decides whether that counts as valid.
        /// </summary>
        [JsonProperty("items")]
        public ICollection<EntityAccount> Items { get; set; }

        /// <summary>
        /// Shared by every instance. It is static and public, so reassigning it changes validation
        /// for all responses of this type.
        /// </summary>
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Checks only Items, and only through Items_Validator. Nothing calls this automatically;
        /// callers decide whether to run it.
        /// </summary>
        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }
    }

    /// <summary>
    /// Represents result of GET organization/{organizational_unit_uuid}/assignable_accounts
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
                // Only a non-null result is cached. For a non-OK status this stays null, so every
                // read re-runs the status switch and returns null again.
                if (_typedContent != null) return _typedContent;
                switch (StatusCode)
                {
                    // Blocks on the async read so it can sit in a property getter. The first
                    // access does the deserialization, and later reads reuse the cached object.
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
