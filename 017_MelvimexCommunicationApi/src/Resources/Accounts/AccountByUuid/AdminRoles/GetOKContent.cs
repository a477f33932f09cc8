/*
 * Holds the JSON body of a 200 reply to the admin-roles GET, a single roleUuid string, checked by
 * a static ValidatorString built with the same arguments as those of the DELETE types.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AdminRoles
{
    public class GetOKContent : global::Melvimex.Communication.Api.Base.ResponseContent
    {
        public static global::Melvimex.Communication.Api.Base.ValidatorString RoleUuid_Validator = new global::Melvimex.Communication.Api.Base.ValidatorString(
            default(int?),
            default(int?),
            null,
            true
        );

        [Newtonsoft.Json.JsonProperty("roleUuid")]
        public string RoleUuid { get; set; }
        
        public bool Validate()
        {
            return RoleUuid_Validator.Validate(this.RoleUuid);
        }
    }
}
