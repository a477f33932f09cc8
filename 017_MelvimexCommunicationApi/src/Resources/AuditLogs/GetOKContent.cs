/*
 * Typed OK body for organization audit logs. The JSON "items" array fills Items, and Validate
 * passes it to a shared array validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs
{
    public class GetOKContent : Base.ResponseContent
    {
        /// <summary>
        /// One static instance serves all objects; assigning a new one changes validation
        /// everywhere.
        /// </summary>
        public static Base.ValidatorArray Items_Validator = new Base.ValidatorArray(null, null, false, true);
        /// <summary>
        /// List of organization audit logs
        /// </summary>
        [JsonProperty("items")]
        public System.Collections.Generic.ICollection<global::Melvimex.Communication.Api.Models.EntityOrganizationLog> Items { get; set; }
        /// <summary>
        /// Validates the object
        /// </summary>
        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }
    }
}
