/*
 * Typed body of a 200 reply listing API keys: an items collection, which Validate checks with a
 * single array validator.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys
{
    public class GetOKContent : ResponseContent
    {
        [JsonProperty("items")]
		public ICollection<Communication.Api.Models.ApiKey> Items { get; set; }
public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, false);
    public bool Validate()
    {
        return Items_Validator.Validate(Items);
    }
    }
}
