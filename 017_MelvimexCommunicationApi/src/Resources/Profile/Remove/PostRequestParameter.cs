using System.Net.Http.Headers;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Profile.Remove
{
    /// <summary>
    /// Body for removing the profile; the service expects the account password to confirm the
    /// removal.
    /// </summary>
    public class PostRequestParameter {
        /// <summary>
        /// Password must be 1 to 72 characters and present.
        /// </summary>
        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);

        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// Validates the contents of PostRequestParameter
        /// </summary>
        /// <returns>
        /// True if all properties of PostRequestParameter are valid, false otherwise
        /// </returns>
        public bool Validate()
        {
            return
                Password_Validator.Validate(Password);
        }
    }
}
