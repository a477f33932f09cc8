using Newtonsoft.Json;

using System.Collections.Generic;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Accounts
{
    /// <summary>
    /// Represents 200(OK) result of PATCH organization/{organizational_unit_uuid}/accounts
    /// </summary>
    public class PatchOKContent : ResponseContent
    {
        /// <summary>
        /// An array containing a list of account UUID's that were not updated; or <see langword="null"/>
        /// </summary>        
        [JsonProperty("notUpdated")]
        public ICollection<string> NotUpdated { get; set; }

        /// <summary>
        /// Static and shared across all instances, like the other generated validators.
        /// </summary>
        public static ValidatorArray NotUpdated_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// An array containing a list of account UUID's that were updated; or <see langword="null"/>
        /// </summary>        
        [JsonProperty("updated")]
        public ICollection<string> Updated { get; set; }

        /// <summary>
        /// Shared validator for Updated, applied the same way as for NotUpdated.
        /// </summary>
        public static ValidatorArray Updated_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Both lists must pass. The &amp;&amp; stops at the first list that fails, so Updated is
        /// not checked when NotUpdated fails.
        /// </summary>
        public bool Validate()
        {
            // A caller can compare these two lists with the UUIDs it sent to find the moves that
            // did not happen.
            return NotUpdated_Validator.Validate(NotUpdated) && Updated_Validator.Validate(Updated);
        }
    }
}
