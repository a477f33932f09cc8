/*
 * Body of the email-as-default-verification PUT. It serializes the "enabled" flag, and the
 * resource type validates it before sending when an error handler is set.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailAsDefaultVerification
{
    public class PutRequestParameter
    {
        /// <summary>
        /// Gets or Sets Enabled
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }
       
        /// <summary>
        /// Shared by every instance, because the field is static.
        /// </summary>
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
    
    
        public bool Validate()
        {    
            return  Enabled_Validator.Validate(Enabled);
        }
    }
}
