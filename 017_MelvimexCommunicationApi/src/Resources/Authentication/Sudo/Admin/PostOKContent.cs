using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Resources.Authentication.Sudo.Admin
{
    /// <summary>
    /// Successfully created a provisioning token to perform critical operations.
    /// </summary>
    public class PostOKContent : Base.ResponseContent
    {
        /// <summary>
        /// The Melvimex access token required for authorized API access.
        /// </summary>
        [JsonProperty(PropertyName = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Unique identifier of the account associated with the token.
        /// </summary>
        [JsonProperty(PropertyName = "accountId")]
        public string AccountId { get; set; }

        /// <summary>
        /// The token validity duration, in seconds.
        /// class description: access_token:
        /// The Melvimex access token required for authorized API access. accountId: Unique identifier of the account associated with the token. expires_in: The token validity duration, in seconds. mfa_required: Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required. refresh_token: Used to request a new access token after expiration. scope: The permissions granted by this token. sessionId: Unique identifier of the session associated with this token. token_type: The type of OAuth2 token returned, typically 'bearer'. username: The email address of the authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "expires_in")]
        public long ExpiresIn { get; set; }

        /// <summary>
        /// Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required.
        /// class description: access_token: The Melvimex access token required for authorized API access. accountId: Unique identifier of the account associated with the token. expires_in: The token validity duration, in seconds. mfa_required: Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required. refresh_token: Used to request a new access token after expiration. scope: The permissions granted by this token. sessionId: Unique identifier of the session associated with this token. token_type: The type of OAuth2 token returned, typically 'bearer'. username: The email address of the authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "mfa_required", NullValueHandling = NullValueHandling.Ignore)]
        public bool? MfaRequired { get; set; }

        /// <summary>
        /// Used to request a new access token after expiration.
        /// class description: access_token: The Melvimex access token required for authorized API access. accountId: Unique identifier of the account associated with the token. expires_in: The token validity duration, in seconds. mfa_required: Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required. refresh_token: Used to request a new access token after expiration. scope: The permissions granted by this token. sessionId: Unique identifier of the session associated with this token. token_type: The type of OAuth2 token returned, typically 'bearer'. username: The email address of the authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// The permissions granted by this token.
        /// class description: access_token: The Melvimex access token required for authorized API access. accountId: Unique identifier of the account associated with the token. expires_in: The token validity duration, in seconds. mfa_required: Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required. refresh_token: Used to request a new access token after expiration. scope: The permissions granted by this token. sessionId: Unique identifier of the session associated with this token. token_type: The type of OAuth2 token returned, typically 'bearer'. username: The email address of the authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Unique identifier of the session associated with this token.
        /// class description: access_token: The Melvimex access token required for authorized API access. accountId: Unique identifier of the account associated with the token. expires_in: The token validity duration, in seconds. mfa_required: Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required. refresh_token: Used to request a new access token after expiration. scope: The permissions granted by this token. sessionId: Unique identifier of the session associated with this token. token_type: The type of OAuth2 token returned, typically 'bearer'. username: The email address of the authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; set; }

        /// <summary>
        /// The type of OAuth2 token returned, typically 'bearer'.
        /// class description: access_token: The Melvimex access token required for authorized API access. accountId: Unique identifier of the account associated with the token. expires_in: The token validity duration, in seconds. mfa_required: Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required. refresh_token: Used to request a new access token after expiration. scope: The permissions granted by this token. sessionId: Unique identifier of the session associated with this token. token_type: The type of OAuth2 token returned, typically 'bearer'. username: The email address of the authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// The email address of the authenticated user.
        /// class description: access_token: The Melvimex access token required for authorized API access. accountId: Unique identifier of the account associated with the token. expires_in: The token validity duration, in seconds. mfa_required: Indicates whether the user must complete multi-factor authentication. If this property is not included, MFA is not required. refresh_token: Used to request a new access token after expiration. scope: The permissions granted by this token. sessionId: Unique identifier of the session associated with this token. token_type: The type of OAuth2 token returned, typically 'bearer'. username: The email address of the authenticated user.
        /// </summary>
        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }

        /// <summary>
        /// Validates the content of all properties deserialized from the response body.
        /// </summary>
        /// <returns>
        /// Returns true if no validation issues were found, otherwise returns false
        /// </returns>
        public bool Validate()
        {
            // MfaRequired is not checked. The && chain stops at the first field that fails.
            return
                AccessToken_Validator.Validate(this.AccessToken) &&
                AccountId_Validator.Validate(this.AccountId) &&
                ExpiresIn_Validator.Validate(this.ExpiresIn) &&
                RefreshToken_Validator.Validate(this.RefreshToken) &&
                Scope_Validator.Validate(this.Scope) &&
                SessionId_Validator.Validate(this.SessionId) &&
                TokenType_Validator.Validate(this.TokenType) &&
                Username_Validator.Validate(this.Username);
        }

        /// <summary>
        /// The value must match one of two shapes: three dot-separated segments starting with
        /// "eyJ", or "Z" followed by three number groups and a final segment.
        /// </summary>
        public static Base.ValidatorString AccessToken_Validator = new Base.ValidatorString(default, default, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);
        public static Base.ValidatorString AccountId_Validator = new Base.ValidatorString(default, default, default, true);
        /// <summary>
        /// The minimum of 1 rejects a zero or negative lifetime, provided the validator enforces
        /// it.
        /// </summary>
        public static Base.ValidatorNumber ExpiresIn_Validator = new Base.ValidatorNumber(null, default(double?), false, 1, false, true);
        /// <summary>
        /// The field is optional. A missing mfa_required deserializes to null, which means MFA is
        /// not required.
        /// </summary>
        public static Base.ValidatorBase MfaRequired_Validator = new Base.ValidatorBase(false);
        public static Base.ValidatorString RefreshToken_Validator = new Base.ValidatorString(default, default, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);
        /// <summary>
        /// Scopes are space-separated words of letters, digits, '_' or '-'. For example "read
        /// write-all" passes, while a double space or a trailing space fails.
        /// </summary>
        public static Base.ValidatorString Scope_Validator = new Base.ValidatorString(default, default, "^[-\\w]+(?: [-\\w]+)*$", true);
        public static Base.ValidatorString SessionId_Validator = new Base.ValidatorString(default, default, default, true);
        /// <summary>
        /// The pattern has no anchors, so any token type containing "bearer" as a regex match
        /// passes.
        /// </summary>
        public static Base.ValidatorString TokenType_Validator = new Base.ValidatorString(default, default, "bearer", true);
        /// <summary>
        /// Usernames are email-like and at most 255 characters. Unicode letters are allowed in both
        /// the local part and the domain.
        /// </summary>
        public static Base.ValidatorString Username_Validator = new Base.ValidatorString(255, default, "^([\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+(\\.[\\p{L}0-9!#$%&'*+\\-/=?^_`{|}~]+)*)@([\\p{L}0-9-]+\\.)+[\\p{L}0-9-]+$", true);
    }
}
