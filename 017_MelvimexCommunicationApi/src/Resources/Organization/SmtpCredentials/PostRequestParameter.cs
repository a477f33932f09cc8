/*
 * Request body for creating an SMTP credential, holding only a description sent as JSON
 * "description".
 */
#pragma warning disable

using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials
{
    public class PostRequestParameter
    {
        
        [JsonProperty("description")]
        public string Description { get; set; }
            

        /// <summary>
        /// Returns the description validator's result; &amp;= would keep the checks of any further
        /// fields running after a failure.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            
            result &= Description_Validator.Validate(Description);
            return result;
        }

        
        public static Melvimex.Communication.Api.Base.ValidatorString Description_Validator = new Melvimex.Communication.Api.Base.ValidatorString(72, null, null, true);
    }
}
