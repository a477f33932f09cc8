/*
 * Holds the body of a 400 reply to the contact-sync PATCH: a status string and the list of failed
 * items, each a PatchOrgVerificationSuggestion400Data.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync
{
    /// <summary>
    /// Strongly-typed HTTP-Response for the status-code 400.
    /// </summary>
    public class PatchBadRequestContent : ResponseContent
    {
        
        /// <summary>
        /// Status code of the response.
        /// </summary>
        [JsonProperty("status")]
        public String Status
        {
            get;
            set;
        }
        
        /// <summary>
        /// Response payload, contains data about failed items.
        /// </summary>
        [JsonProperty("data")]
        public ICollection<PatchOrgVerificationSuggestion400Data> Data
        {
            // Unlike the 200 body, which carries one DataType object, this payload is a
            // collection.
            get;
            set;
        }
        
        /// <summary>
        /// Status is checked first. &amp;&amp; skips the Data check when Status fails, and the
        /// array is checked through its ValidatorBase type.
        /// </summary>
        public bool Validate()
        {
            return Status_Validator.Validate(this.Status)
             && ((ValidatorBase)Data_Validator).Validate(this.Data);
        }
        
        /// <summary>
        /// Shared static validators. Status_Validator takes 255 as its first argument, the same as
        /// in the 200 and 401 content classes.
        /// </summary>
        public static ValidatorString Status_Validator = new ValidatorString(255, null, null, true);
        
        public static ValidatorArray Data_Validator = new ValidatorArray(null, null, false, true);
    }
}
