/*
 * Request body for creating an API key: a name and a permissions list, serialized under their
 * JsonProperty names. ApikeysResourceType.Post calls Validate only when the client has a
 * validation handler.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Apikeys
{
    public class PostRequestParameter
    {
        [JsonProperty("name")]
		public string Name { get; set; }

        [JsonProperty("permissions")]
		public ICollection<string> Permissions { get; set; }
public static ValidatorString Name_Validator = new ValidatorString(255, null, null, false);
public static ValidatorArray Permissions_Validator = new ValidatorArray(null, null, false, false);
    public bool Validate()
    {
        // Both checks must pass. A failed Name check means Permissions is not evaluated.
        return Name_Validator.Validate(Name) && Permissions_Validator.Validate(Permissions);
    }
    }
}
