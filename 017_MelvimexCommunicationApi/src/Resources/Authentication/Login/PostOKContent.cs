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
    /// Successful token reply.
    /// </summary>
    public class PostOKContent : ResponseContent
    {

        /// <summary>
        /// The value must match one of two shapes: three dot-separated segments starting with eyJ,
        /// or Z followed by three dotted numbers and a final segment.
        /// </summary>
        public static ValidatorString AccessToken_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        /// <summary>
        /// OAuth access token
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        public static ValidatorString AccountId_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// The id of the account the token is for
        /// </summary>
        [JsonProperty("accountId")]
        public string AccountId { get; set; }

        /// <summary>
        /// The arguments appear to require at least 1, so an expires_in of 0 fails validation.
        /// </summary>
        public static ValidatorNumber ExpiresIn_Validator = new ValidatorNumber(null, null, false, 1.0, false, true);

        /// <summary>
        /// Number of seconds until the token expires
        /// </summary>
        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }

        /// <summary>
        /// MfaRequired is optional and nullable, and it is left out of Validate.
        /// </summary>
        public static ValidatorBase MfaRequired_Validator = new ValidatorBase(false);

        /// <summary>
        /// Indication if MFA is required to complete the login
        /// </summary>
        [JsonProperty("mfa_required", NullValueHandling = NullValueHandling.Ignore)]
        public bool? MfaRequired { get; set; }

        public static ValidatorString RefreshToken_Validator = new ValidatorString(null, null, @"^eyJ[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+\.[A-Za-z0-9-_+]+$|^Z\d+\.\d+\.\d+\.[A-Za-z0-9-_+/]+$", true);

        /// <summary>
        /// OAuth refresh token
        /// </summary>
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Accepts one or more word-or-hyphen tokens separated by single spaces, for example "read
        /// write-all".
        /// </summary>
        public static ValidatorString Scope_Validator = new ValidatorString(null, null, @"^[-\w]+(?: [-\w]+)*$", true);

        /// <summary>
        /// OAuth scope
        /// </summary>
        [JsonProperty("scope")]
        public string Scope { get; set; }

        public static ValidatorString SessionId_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// The id of the session the token is for
        /// </summary>
        [JsonProperty("sessionId")]
        public string SessionId { get; set; }

        /// <summary>
        /// The pattern has no anchors, so any value containing "bearer" matches, case-sensitively
        /// unless ValidatorString says otherwise.
        /// </summary>
        public static ValidatorString TokenType_Validator = new ValidatorString(null, null, @"bearer", true);

        /// <summary>
        /// OAuth token type
        /// </summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Accepts at most 255 characters in an email-like form, and allows Unicode letters in both
        /// the local part and the domain.
        /// </summary>
        public static ValidatorString Username_Validator = new ValidatorString(255, null, @"^([\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+(\.[\p{L}0-9!#$%&'*+\-/=?^_`{|}~]+)*)@([\p{L}0-9-]+\.)+[\p{L}0-9-]+$", true);

        /// <summary>
        /// Username that has been authenticated by the token. An email address
        /// </summary>
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        /// Short-circuits on the first failure, so it reports only pass or fail. MfaRequired is not
        /// checked.
        /// </summary>
        public bool Validate()
        {
            return AccessToken_Validator.Validate(this.AccessToken) &&
                   AccountId_Validator.Validate(this.AccountId) &&
                   ExpiresIn_Validator.Validate(this.ExpiresIn) &&
                   RefreshToken_Validator.Validate(this.RefreshToken) &&
                   Scope_Validator.Validate(this.Scope) &&
                   SessionId_Validator.Validate(this.SessionId) &&
                   TokenType_Validator.Validate(this.TokenType) &&
                   Username_Validator.Validate(this.Username);
        }
    }
}
