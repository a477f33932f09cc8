using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Authentication.Revoke
{
    /// <summary>
    /// The revoke request is invalid.
    /// </summary>
    public class PostBadRequestContent : Base.ResponseContent
    {
        /// <summary>
        /// A single ASCII error code.
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        [JsonConverter(typeof(Base.TolerantStringEnumConverter))]
        public Models.EOauthErrorEnum2 Error { get; set; }

        /// <summary>
        /// Human-readable ASCII text providing additional information, used to assist the client developer in understanding the error that occurred.
        /// class description: error: A single ASCII error code. error_description: Human-readable ASCII text providing additional information, used to assist the client developer in understanding the error that occurred. error_uri: A URI identifying a human-readable web page with information about the error, used to provide the client developer with additional information about the error.
        /// </summary>
        [JsonProperty(PropertyName = "error_description", NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorDescription { get; set; }

        /// <summary>
        /// A URI identifying a human-readable web page with information about the error, used to provide the client developer with additional information about the error.
        /// class description: error: A single ASCII error code. error_description: Human-readable ASCII text providing additional information, used to assist the client developer in understanding the error that occurred. error_uri: A URI identifying a human-readable web page with information about the error, used to provide the client developer with additional information about the error.
        /// </summary>
        [JsonProperty(PropertyName = "error_uri", NullValueHandling = NullValueHandling.Ignore)]
        public string ErrorUri { get; set; }

        /// <summary>
        /// Validates the content of all properties deserialized from the response body.
        /// </summary>
        /// <returns>
        /// Returns true if no validation issues were found, otherwise returns false
        /// </returns>
        public bool Validate()
        {
            // Only Error is checked. Its validators allow the description and URI to be absent.
            return
                Error_Validator.Validate(this.Error);
        }

        /// <summary>
        /// The converter tolerates unknown error strings, so an unrecognised code does not stop
        /// deserialization.
        /// </summary>
        public static Base.ValidatorBase Error_Validator = new Base.ValidatorBase(true);
        public static Base.ValidatorString ErrorDescription_Validator = new Base.ValidatorString(default, default, default, false);
        public static Base.ValidatorString ErrorUri_Validator = new Base.ValidatorString(default, default, default, false);
    }
}
