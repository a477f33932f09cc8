/*
 * Body for VerificationByMethodResourceType.Put, carrying only the Enabled flag. The flag is
 * always serialized, so an unset value goes out as false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
namespace Melvimex.Communication.Api.Resources.Organization.VerificationMethods.VerificationByMethod
{
    public class PutRequestParameter
    {
        
        /// <summary>
        /// Whether the verification method is enabled or not
        /// </summary>
        [JsonProperty("enabled")]
        public Boolean Enabled
        {
            get;
            set;
        }
        
        /// <summary>
        /// Put calls this only when the client has an OnValidationError handler.
        /// </summary>
        public bool Validate()
        {
            return Enabled_Validator.Validate(this.Enabled);
        }
        
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
    }
}
