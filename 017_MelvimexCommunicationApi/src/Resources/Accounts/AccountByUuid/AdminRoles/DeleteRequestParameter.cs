/*
 * Carries the roleUuid sent as the JSON body of the admin-role DELETE; the resource method calls
 * Validate only when the client has a validation-error handler.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AdminRoles
{
    public class DeleteRequestParameter
    {
        public static global::Melvimex.Communication.Api.Base.ValidatorString RoleUuid_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(
            default(int?),
            default(int?),
            null,
            true
        );

        /// <summary>
        /// The JsonProperty name, not the C# name, is the key written to JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("roleUuid")]
        public string RoleUuid { get; set; }
        
        public bool Validate()
        {
            return RoleUuid_Validator.Validate(this.RoleUuid);
        }
    }
}
