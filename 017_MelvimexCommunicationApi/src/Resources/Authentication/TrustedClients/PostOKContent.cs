/*
 * Holds the typed body of a 200 OK trusted-clients POST: one string under the JSON key "token",
 * checked by Validate.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    public class PostOKContent : ResponseContent
    {
        #region class PostOKContent

        [JsonProperty("token")]
        public string Token { get; set; }

        #endregion // class PostOKContent


        #region Validation



        /// <summary>
        /// Accepts either of two whole-string forms: three dot-separated segments after a fixed
        /// prefix, or Z, three dot-separated digit groups and a last segment that may hold slashes,
        /// e.g. "Z1.2.3.ab/c".
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        public bool Validate()
        {
            return
            Token_Validator.Validate(Token) &&
            true;
        }


        #endregion
    }
}
