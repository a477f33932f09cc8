/*
 * Holds the body of a 200 reply listing the organization's verification methods as
 * VerificationMethod items.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationMethods
{
    /// <summary>
    /// Strongly-typed HTTP-Response for the status-code 200.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        
        [JsonProperty("items")]
        public ICollection<VerificationMethod> Items
        {
            get;
            set;
        }
        
        /// <summary>
        /// Checks Items through Items_Validator, called through its ValidatorBase type.
        /// </summary>
        public bool Validate()
        {
            return ((ValidatorBase)Items_Validator).Validate(this.Items);
        }
        
        public static ValidatorArray Items_Validator = new ValidatorArray(null, null, false, true);
    }
}
