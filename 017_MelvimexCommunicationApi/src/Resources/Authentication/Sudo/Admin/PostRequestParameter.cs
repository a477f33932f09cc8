using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Authentication.Sudo.Admin
{
    /// <summary>
    /// Defines the parameters that can be used to create a provisioning token for sudo.
    /// </summary>
    public class PostRequestParameter
    {
        /// <summary>
        /// The current password for the admin account.
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }

        /// <summary>
        /// Validates the content of all properties deserialized from the response body.
        /// </summary>
        /// <returns>
        /// Returns true if no validation issues were found, otherwise returns false
        /// </returns>
        public bool Validate()
        {
            // Only the password is checked.
            return
                Password_Validator.Validate(this.Password);
        }

        /// <summary>
        /// The password must be 1 to 72 characters long, so an empty string fails even though
        /// required is also set.
        /// </summary>
        public static Base.ValidatorString Password_Validator = new Base.ValidatorString(72, 1, default, true);
    }
}
