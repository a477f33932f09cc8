/*
 * Carries the id of the account to add as a delegate, written under the JSON key delegateAccountId
 * and checked by a static ValidatorString built like the role id validators of the admin roles
 * types.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.Delegates
{
    public class PostRequestParameter
    {
        public static global::Melvimex.Communication.Api.Base.ValidatorString DelegateAccountId_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(
            default(int?),
            default(int?),
            null,
            true
        );

        [Newtonsoft.Json.JsonProperty("delegateAccountId")]
        public string DelegateAccountId { get; set; }
        
        public bool Validate()
        {
            return DelegateAccountId_Validator.Validate(this.DelegateAccountId);
        }
    }
}
