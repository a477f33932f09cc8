/*
 * Carries the address to add as an alias, serialized under the JSON key emailAddress;
 * AliasesResourceType.Post calls Validate only if the client has a validation-error handler, and
 * sends the body whatever the result.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Aliases
{
    public class PostRequestParameter
    {
        public static global::Melvimex.Communication.Api.Base.ValidatorString EmailAddress_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(
            255,
            default(int?),
            "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$",
            true
        );

        [Newtonsoft.Json.JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }
        
        public bool Validate()
        {
            return EmailAddress_Validator.Validate(this.EmailAddress);
        }
    }
}
