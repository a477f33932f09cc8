/*
 * Body of a successful functional-accounts GET: an "items" array of EntityAccountOrInvite.
 * Validate delegates to a static array validator.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.FunctionalAccounts
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
        public System.Collections.Generic.ICollection<EntityAccountOrInvite> Items { get; set; }

        public bool Validate()
        {
            if (! Items_Validator.Validate(Items)) return false;

            return true;
        }

        
             /// <summary>
             /// Shared by every instance because it is static.
             /// </summary>
             public static Base.ValidatorArray Items_Validator
             = new Base.ValidatorArray(null, null, false, true );
        
    }
}
