/*
 * Body for the 2fa_exemption POST: one string sent as JSON "authenticationContextExemption" and
 * checked by a static validator.
 */
#pragma warning disable

using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.Sso.N2faExemption
{
    public class PostRequestParameter
    {
        
        [JsonProperty("authenticationContextExemption")]
        public string AuthenticationContextExemption { get; set; }
            

        /// <summary>
        /// Starts at true and folds in the validator with &amp;=, so the result is that validator's
        /// verdict; if more fields were added, all of them would be checked.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            
            result &= AuthenticationContextExemption_Validator.Validate(AuthenticationContextExemption);
            return result;
        }

        
        public static Melvimex.Communication.Api.Base.ValidatorString AuthenticationContextExemption_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
    }
}
