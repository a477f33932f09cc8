/*
 * Typed OK body for the category list. The JSON "categories" array fills Categories, and Validate
 * checks it with a shared array validator.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.AuditLogs.Categories
{
    public class GetOKContent : Base.ResponseContent
    {
        /// <summary>
        /// Static and public, so one instance serves every object, and replacing it changes
        /// validation for all of them.
        /// </summary>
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
            return Categories_Validator.Validate(this.Categories);
        }
    }
}
