/*
 * Request body for the trusted-clients PUT: one token sent under the JSON key "token", with a
 * Validate check against the same two-form pattern as the reply tokens.
 */
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Authentication.TrustedClients
{
    public class PutRequestParameter
    {
        #region class PutRequestParameter

        [JsonProperty("token")]
        public string Token { get; set; }

        #endregion // class PutRequestParameter


        #region Validation



        public static ValidatorString Token_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        public bool Validate()
        {
            // The trailing true leaves the single check's result unchanged.
            return
            Token_Validator.Validate(Token) &&
            true;
        }


        #endregion
    }
}
