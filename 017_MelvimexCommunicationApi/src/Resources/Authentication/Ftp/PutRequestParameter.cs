using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Ftp
{
    /// <summary>
    /// Body for PUT. Only the enabled flag is sent.
    /// </summary>
    public class PutRequestParameter
    {

        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);

        /// <summary>
        /// When enabled the FTP server will accept any steps needed to complete the authentication     When disabled, no authentication will be completed
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Enabled is a non-nullable bool, so a required check has no missing value to catch.
        /// </summary>
        public bool Validate()
        {
            return Enabled_Validator.Validate(this.Enabled);
        }
    }
}
