/*
 * Holds the JSON body of a 200 reply to the admin-role DELETE, a single roleUuid string, and
 * checks it with a static validator shared by every instance.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Formatting;

namespace Melvimex.Communication.Api.Resources.Accounts.AccountByUuid.AdminRoles
{
    public class DeleteOKContent : global::Melvimex.Communication.Api.Base.ResponseContent
    {
        /// <summary>
        /// Public and static, so replacing it changes Validate for every instance of this class.
        /// </summary>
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
