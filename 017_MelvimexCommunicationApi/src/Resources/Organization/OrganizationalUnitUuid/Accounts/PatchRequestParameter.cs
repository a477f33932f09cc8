using Newtonsoft.Json;

using System.Collections.Generic;

using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.OrganizationalUnitUuid.Accounts
{
    /// <summary>
    /// Represents "application/json" body content, bound to PATCH organization/{organizational_unit_uuid}/accounts
    /// </summary>
    public class PatchRequestParameter
    {
        /// <summary>
        /// An array containing a list of account UUID's to move to target organizational unit
        /// </summary>        
        [JsonProperty("accountUuids")]
        public ICollection<string> AccountUuids { get; set; }

        /// <summary>
        /// Static and shared, so reassigning it changes the checks for every request body of this
        /// type.
        /// </summary>
        public static ValidatorArray AccountUuids_Validator = new ValidatorArray(null, null, false, true);

        /// <summary>
        /// Runs only when the client's OnValidationError handler is set. On failure the body is
        /// still sent.
        /// </summary>
        public bool Validate()
        {
            // Only AccountUuids is checked. Duplicate UUIDs are not removed by this class.
            return AccountUuids_Validator.Validate(AccountUuids);
        }
    }
}
