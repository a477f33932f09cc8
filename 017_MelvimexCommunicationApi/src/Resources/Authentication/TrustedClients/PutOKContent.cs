/*
 * Holds the typed body of a 200 OK trusted-clients PUT: a scope string and a token string.
 * Validate checks scope first, then token, stopping at the first failure.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    public class PutOKContent : ResponseContent
    {
        #region class PutOKContent

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        #endregion // class PutOKContent


        #region Validation



        /// <summary>
        /// Words of word characters or hyphens separated by single spaces: "read write-all" passes,
        /// while "read  write" with two spaces or a leading space fails.
        /// </summary>
        public static ValidatorString Scope_Validator = new ValidatorString(null, null, @"^[-\w]+(?: [-\w]+)*$", true);
        /// <summary>
        /// Same two-form pattern as the POST token.
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        public bool Validate()
        {
            return
            Scope_Validator.Validate(Scope) &&
            Token_Validator.Validate(Token) &&
            true;
        }


        #endregion
    }
}
