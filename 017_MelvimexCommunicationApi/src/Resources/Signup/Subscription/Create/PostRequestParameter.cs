/*
 * Holds the body of the subscription create POST: full name, language, organization name, password
 * and token. Validate chains the four validators built with true.
 */
using Newtonsoft.Json;
using System.Net.Http;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Signup.Subscription.Create
{
    public partial class PostRequestParameter
    {
        public static ValidatorString FullName_Validator = new ValidatorString(255, 1, null, true);

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        /// <summary>
        /// Accepts two or three lowercase ASCII letters: en passes, while EN and e do not.
        /// </summary>
        public static ValidatorString Language_Validator = new ValidatorString(null, null, @"^[a-z]{2,3}$", true);

        [JsonProperty("language")]
        public string Language { get; set; }

        public static ValidatorString OrganizationName_Validator = new ValidatorString(255, 1, null, false);

        /// <summary>
        /// This field is omitted from the JSON when null, and Validate never checks it because its
        /// validator is built with false.
        /// </summary>
        [JsonProperty("organizationName", NullValueHandling = NullValueHandling.Ignore)]
        public string OrganizationName { get; set; }

        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);

        [JsonProperty("password")]
        public string Password { get; set; }

        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        [JsonProperty("token")]
        public string Token { get; set; }

        public bool Validate()
        {
            // Language is checked before Password, so a bad language returns false without
            // evaluating the password or the token.
            return FullName_Validator.Validate(FullName) && Language_Validator.Validate(Language) && Password_Validator.Validate(Password) && Token_Validator.Validate(Token);
        }
    }
}
