/*
 * Parsed body of the admin-role listing: the items array of AdminRole values. Validate checks it
 * with a static array validator.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.AdminRoles
{
    public class GetOKContent : ResponseContent
    {
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, true, true);

        [JsonProperty("items")]
        public System.Collections.Generic.ICollection<AdminRole> Items { get; set; }

        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }
    }
}
