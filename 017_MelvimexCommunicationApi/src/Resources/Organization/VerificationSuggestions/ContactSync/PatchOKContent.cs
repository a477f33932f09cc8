using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationSuggestions.ContactSync
{
    /// <summary>
    /// Strongly-typed HTTP-Response for the status-code 200.
    /// </summary>
    public class PatchOKContent : ResponseContent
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
        /// Response payload, contains data about successfully updated items.
        /// </summary>
        [JsonProperty("data")]
        public DataType Data
        {
            get;
            set;
        }
        
        /// <summary>
        /// Data is checked only by the base validator, with no length or element rules.
        /// </summary>
        public bool Validate()
        {
            return Status_Validator.Validate(this.Status)
             && Data_Validator.Validate(this.Data);
        }
        
        /// <summary>
        /// Status is capped at 255 characters, the same as the 400 and 401 bodies.
        /// </summary>
        public static ValidatorString Status_Validator = new ValidatorString(255, null, null, true);
        
        public static ValidatorBase Data_Validator = new ValidatorBase(true);
    }
}
