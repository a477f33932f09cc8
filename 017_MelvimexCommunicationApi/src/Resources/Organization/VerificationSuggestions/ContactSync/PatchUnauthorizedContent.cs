/*
 * Holds the body of a 401 reply to the contact-sync PATCH. Here Data is a plain error string, not
 * the item payloads of the 200 and 400 bodies.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync
{
    /// <summary>
    /// Strongly-typed HTTP-Response for the status-code 401.
    /// </summary>
    public class PatchUnauthorizedContent : ResponseContent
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
        /// Response payload, contains error message.
        /// </summary>
        [JsonProperty("data")]
        public String Data
        {
            // A string here, not the collection or DataType of the other two bodies, so JSON of
            // another shape under the data key will not fit this property.
            get;
            set;
        }
        
        /// <summary>
        /// Status and Data must both pass their string validators. Data is not checked when Status
        /// fails.
        /// </summary>
        public bool Validate()
        {
            return Status_Validator.Validate(this.Status)
             && Data_Validator.Validate(this.Data);
        }
        
        public static ValidatorString Status_Validator = new ValidatorString(255, null, null, true);
        
        /// <summary>
        /// Built with the same arguments as Status_Validator.
        /// </summary>
        public static ValidatorString Data_Validator = new ValidatorString(255, null, null, true);
    }
}
