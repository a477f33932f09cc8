/*
 * Typed body of a 200 reply from the code-validation resource: a mnemonic string and the code
 * string, each with a static validator shared across instances.
 */
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Web;

namespace Melvimex.Communication.Api.Resources.ConnectedServices.Organization.MedvrijEnabledServices.ValidateAgbCode
{
    public class GetOKContent : ResponseContent
    {
        
        [JsonProperty("mnemonic")]
        public string Mnemonic { get; set; }
        public static ValidatorString Mnemonic_Validator = new ValidatorString(null, null, null, true);
        
        [JsonProperty("agbCode")]
        public string AgbCode { get; set; }
        public static ValidatorString AgbCode_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Mnemonic is checked first; if it fails, &amp;&amp; skips the code check and the result
        /// is false.
        /// </summary>
        public bool Validate()
        {
            var success = true;
            success = success && Mnemonic_Validator.Validate(Mnemonic);
            success = success && AgbCode_Validator.Validate(AgbCode);
            return success;
        }
    }
}
