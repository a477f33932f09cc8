using Newtonsoft.Json;
using System;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.Current
{
    /// <summary>
    /// Same fields and validators as the session-by-UUID details, declared as a separate type in
    /// this namespace.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// Presence-only check for the id string.
        /// </summary>
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("id")]
        public System.String Id { get; set; }

        /// <summary>
        /// A missing field yields DateTimeOffset's default and still passes a presence check.
        /// </summary>
        public static ValidatorBase AccessExpiry_Validator = new ValidatorBase(true);
        /// <summary>
        /// Moment when the access token will be (or was) expired.
        /// </summary>
        [JsonProperty("accessExpiry")]
        public System.DateTimeOffset AccessExpiry { get; set; }

        public static ValidatorBase Created_Validator = new ValidatorBase(true);
        /// <summary>
        /// Moment when the session was created.
        /// </summary>
        [JsonProperty("created")]
        public System.DateTimeOffset Created { get; set; }

        /// <summary>
        /// Required, though a bool always has a value.
        /// </summary>
        public static ValidatorBase IsCurrent_Validator = new ValidatorBase(true);
        [JsonProperty("isCurrent")]
        public System.Boolean IsCurrent { get; set; }

        public static ValidatorBase MfaRequired_Validator = new ValidatorBase(true);
        [JsonProperty("mfaRequired")]
        public System.Boolean MfaRequired { get; set; }

        public static ValidatorBase RefreshExpiry_Validator = new ValidatorBase(true);
        /// <summary>
        /// Moment when the access token can not be refreshed anymore.
        /// </summary>
        [JsonProperty("refreshExpiry")]
        public System.DateTimeOffset RefreshExpiry { get; set; }

        public static ValidatorString RemoteAddress_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("remoteAddress")]
        public System.String RemoteAddress { get; set; }

        public static ValidatorString UserAgent_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("userAgent")]
        public System.String UserAgent { get; set; }

        /// <summary>
        /// Validate if the current object contains all required non-empty elements, and if they are within the expected boundaries
        /// </summary>
        /// <returns>True if the schema passed all validation, false otherwise</returns>
        public bool Validate()
        {
            // Short-circuit order means a failing Id hides any later failure.
            return Id_Validator.Validate(this.Id) &&
                AccessExpiry_Validator.Validate(this.AccessExpiry) &&
                Created_Validator.Validate(this.Created) &&
                IsCurrent_Validator.Validate(this.IsCurrent) &&
                MfaRequired_Validator.Validate(this.MfaRequired) &&
                RefreshExpiry_Validator.Validate(this.RefreshExpiry) &&
                RemoteAddress_Validator.Validate(this.RemoteAddress) &&
                UserAgent_Validator.Validate(this.UserAgent);
        }

    }
}
