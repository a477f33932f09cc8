/*
 * Request body for the organization remove call: one password, sent as JSON "password" and checked
 * by a static validator that the client can run before sending.
 */
#pragma warning disable

using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Remove
{
    public class PostRequestParameter
    {
        
        [JsonProperty("password")]
        public string Password { get; set; }
            

        /// <summary>
        /// Starts at true and combines the validator result with &amp;=, so every validator runs
        /// even after one fails.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            
            result &= Password_Validator.Validate(Password);
            return result;
        }

        
        public static Melvimex.Communication.Api.Base.ValidatorString Password_Validator = new Melvimex.Communication.Api.Base.ValidatorString(72, 1, null, true);
    }
}
