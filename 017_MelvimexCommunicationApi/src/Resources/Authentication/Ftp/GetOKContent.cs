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
    /// FTP state as returned by GET.
    /// </summary>
    public class GetOKContent : ResponseContent
    {

        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);

        /// <summary>
        /// When enabled the FTP server will accept any steps needed to complete the authentication     When disabled, no authentication will be completed
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Password is optional and is never validated.
        /// </summary>
        public static ValidatorString Password_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// Password for ftp
        /// </summary>
        [JsonProperty("password", NullValueHandling = NullValueHandling.Ignore)]
        public string Password { get; set; }

        /// <summary>
        /// Checks only Enabled. For a non-nullable bool this passes whatever the value.
        /// </summary>
        public bool Validate()
        {
            return Enabled_Validator.Validate(this.Enabled);
        }
    }
}
