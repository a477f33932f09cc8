/*
 * Request body for a password change, holding the current and the new password. Both are checked
 * by identically built string validators before ChangeResourceType.Post serializes the body.
 */
namespace Melvimex.Communication.Api.Resources.Authentication.Password.Change
{
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Http;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using System.ComponentModel.DataAnnotations;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using Melvimex.Communication;
    using Melvimex.Communication.Api.Base;
    
    public class PostRequestParameter
    {
        /// <summary>
        /// Current password
        /// </summary>
        [JsonProperty("oldPassword")]
        public string OldPassword { get; set; }
        
        /// <summary>
        /// Built with the same arguments as NewPassword_Validator, so both passwords follow one
        /// rule.
        /// </summary>
        public static ValidatorString OldPassword_Validator = new ValidatorString(72, 1, null, true);
    
        /// <summary>
        /// New password
        /// </summary>
        [JsonProperty("newPassword")]
        public string NewPassword { get; set; }
        
        public static ValidatorString NewPassword_Validator = new ValidatorString(72, 1, null, true);
    
        /// <summary>
        /// Validate the content against the validator JSON schema, returns true when content is validated
        /// </summary>
        public bool Validate()
        {
            // Short-circuits: when the old password fails, the new one is not checked, and the
            // result is true only if both pass.
            return OldPassword_Validator.Validate(this.OldPassword)
                && NewPassword_Validator.Validate(this.NewPassword);
        }
    }
}
