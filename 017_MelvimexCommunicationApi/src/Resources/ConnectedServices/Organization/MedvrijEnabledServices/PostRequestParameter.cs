/*
 * Request body for the enabled-services POST: display name, code and auto-use flag, serialized
 * under their JsonProperty names. Its static validators are applied by Validate, which Post calls
 * only when the client has a validation callback.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices
{
    public class PostRequestParameter
    {
        
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
        public static ValidatorString DisplayName_Validator = new ValidatorString(null, null, null, true);
        
        [JsonProperty("agbCode")]
        public string AgbCode { get; set; }
        public static ValidatorString AgbCode_Validator = new ValidatorString(null, null, null, true);
        
        [JsonProperty("autoUse")]
        public bool AutoUse { get; set; }
        public static ValidatorBase AutoUse_Validator = new ValidatorBase(true);

        /// <summary>
        /// Checks run in declaration order and stop at the first failure because of &amp;&amp;.
        /// </summary>
        public bool Validate()
        {
            var success = true;
            success = success && DisplayName_Validator.Validate(DisplayName);
            success = success && AgbCode_Validator.Validate(AgbCode);
            success = success && AutoUse_Validator.Validate(AutoUse);
            return success;
        }
    }
}
