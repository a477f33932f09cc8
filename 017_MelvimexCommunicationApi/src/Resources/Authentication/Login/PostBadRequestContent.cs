using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Runtime.CompilerServices;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Authentication.Login
{
    /// <summary>
    /// Error body returned with a 400 from the token endpoint.
    /// </summary>
    public class PostBadRequestContent : ResponseContent
    {

        /// <summary>
        /// Only Error is required. The description and URI are optional and are not checked by
        /// Validate.
        /// </summary>
        public static ValidatorBase Error_Validator = new ValidatorBase(true);

        /// <summary>
        /// String value of Error
        /// </summary>
        [JsonProperty("error")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EOauthErrorEnum Error { get; set; }

        public static ValidatorString ErrorDescription_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// A human readable ASCII [USASCII] text providing   additional information, such as to help a developer identify the reason a particular error occurred.
        /// </summary>
        [JsonProperty("error_description", NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorDescription { get; set; }

        public static ValidatorString ErrorUri_Validator = new ValidatorString(null, null, null, false);

        /// <summary>
        /// A URI identifying a human-readable web page with information about the error, used to provide the client developer with additional information about the error.
        /// </summary>
        [JsonProperty("error_uri", NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorUri { get; set; }

        /// <summary>
        /// Checks only the required Error field. ErrorDescription and ErrorUri are never checked.
        /// </summary>
        public bool Validate()
        {
            return Error_Validator.Validate(this.Error);
        }
    }
}
