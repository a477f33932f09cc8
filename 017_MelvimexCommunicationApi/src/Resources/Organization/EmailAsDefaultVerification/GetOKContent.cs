/*
 * Typed body for a 200 reply to the email-as-default-verification GET. The JSON "enabled" flag
 * becomes a bool, which Validate checks with a shared static validator.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Organization.EmailAsDefaultVerification
{
    public class GetOKContent: ResponseContent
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
