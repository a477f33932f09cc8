using Newtonsoft.Json;
using System;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid
{
    /// <summary>
    /// Session details as returned with status 200; every field is marked required by its
    /// validator.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        /// <summary>
        /// The string validators pass null for the first three settings, so only presence is
        /// checked, with no length or pattern rule.
        /// </summary>
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);
        [JsonProperty("id")]
        public System.String Id { get; set; }

        /// <summary>
        /// AccessExpiry is a non-nullable DateTimeOffset, so a missing JSON field deserializes to
        /// its default value rather than null.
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
        /// Booleans cannot be null, so this required check cannot tell a false value from an absent
        /// field.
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
            // Checks run left to right and stop at the first failure, so the result says nothing
            // about which field was wrong.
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
