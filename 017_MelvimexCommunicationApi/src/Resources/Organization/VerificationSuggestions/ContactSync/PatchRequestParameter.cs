/*
 * Body for ContactSyncResourceType.Patch: a list of PatchOrgVerificationSuggestion items under the
 * items key. The key is written even when the list is null, since no null handling is set.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync
{
    public class PatchRequestParameter
    {
        
        [JsonProperty("items")]
        public ICollection<PatchOrgVerificationSuggestion> Items
        {
            get;
            set;
        }
        
        /// <summary>
        /// Patch calls this only when the client has an OnValidationError handler, and only to
        /// decide whether to call it.
        /// </summary>
        public bool Validate()
        {
            return ((ValidatorBase)Items_Validator).Validate(this.Items);
        }
        
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
    }
}
