/*
 * Typed OK body for one account's communication logs. The JSON "items" array fills Items, which
 * Validate checks through the shared array validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Communication.AccountByUuid
{
    public class GetOKContent : Base.ResponseContent
    {
        /// <summary>
        /// Public static field shared by all instances; reassigning it changes every later Validate
        /// call.
        /// </summary>
        public static Base.ValidatorArray Items_Validator = new Base.ValidatorArray(null, null, false, true);
        /// <summary>
        /// List of communication audit logs
        /// </summary>
        [JsonProperty("items")]
        public System.Collections.Generic.ICollection<global::Melvimex.Communication.Api.Models.EntityCommunicationLog> Items { get; set; }
        /// <summary>
        /// Validates the object
        /// </summary>
        public bool Validate()
        {
            return Items_Validator.Validate(Items);
        }
    }
}
