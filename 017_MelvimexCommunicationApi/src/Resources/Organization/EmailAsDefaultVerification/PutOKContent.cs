/*
 * Typed body for a 200 reply to the email-as-default-verification PUT. It holds the resulting
 * "enabled" flag, which Validate checks with one shared static validator.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailAsDefaultVerification
{
    public class PutOKContent: ResponseContent
    {
        /// <summary>
        /// Gets or Sets Enabled
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }
       
        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
    
    
        public bool Validate()
        {    
            return  Enabled_Validator.Validate(Enabled);
        }
    }
}
