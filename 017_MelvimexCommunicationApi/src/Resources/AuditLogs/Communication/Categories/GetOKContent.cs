/*
 * Typed OK body listing communication audit-log categories. The JSON "categories" array fills
 * Categories, and Validate runs it through the static validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Communication.Categories
{
    public class GetOKContent : Base.ResponseContent
    {
        public static Base.ValidatorArray Categories_Validator = new Base.ValidatorArray(null, null, false, true);
        /// <summary>
        /// List of audit log categories
        /// </summary>
        [JsonProperty("categories")]
        public System.Collections.Generic.ICollection<global::Melvimex.Communication.Api.Models.EntityAuditLogCategory> Categories { get; set; }
        /// <summary>
        /// Validates the object
        /// </summary>
        public bool Validate()
        {
            // The result comes entirely from the shared validator; Categories is the only field
            // checked.
            return Categories_Validator.Validate(this.Categories);
        }
    }
}
