/*
 * Patch body for one SMTP credential, carrying only the active flag as JSON "isActive".
 */
#pragma warning disable

using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials.CredentialByUuid
{
    public class PatchRequestParameter
    {
        
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }
            

        /// <summary>
        /// A bool always has a value, so false is sent rather than omitted when the flag is left
        /// unset.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            
            result &= IsActive_Validator.Validate(IsActive);
            return result;
        }

        
        public static Melvimex.Communication.Api.Base.ValidatorBase IsActive_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
    }
}
