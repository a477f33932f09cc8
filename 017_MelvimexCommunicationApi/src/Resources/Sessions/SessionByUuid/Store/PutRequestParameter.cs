using Newtonsoft.Json;
using System;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Store
{
    /// <summary>
    /// Body for storing a handed-over token, serialized to JSON with the names given in
    /// JsonProperty.
    /// </summary>
    public class PutRequestParameter
    {
        /// <summary>
        /// Token must match one of two alternative patterns, both anchored at start and end, and is
        /// required.
        /// </summary>
        public static ValidatorString Token_Validator = new ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);
        [JsonProperty("token")]
        public System.String Token { get; set; }

        /// <summary>
        /// MaxAge has no lower or upper bound in this validator; only presence is required, and as
        /// a long it always has a value, zero by default.
        /// </summary>
        public static ValidatorNumber MaxAge_Validator = new ValidatorNumber(null, null, false, null, false, true);
        /// <summary>
        /// Maximum age in seconds the transferred session must be ready before use.
        /// </summary>
        [JsonProperty("maxAge")]
        public System.Int64 MaxAge { get; set; }

        /// <summary>
        /// Validate if the current object contains all required non-empty elements, and if they are within the expected boundaries
        /// </summary>
        /// <returns>True if the schema passed all validation, false otherwise</returns>
        public bool Validate()
        {
            return Token_Validator.Validate(this.Token) &&
                MaxAge_Validator.Validate(this.MaxAge);
        }

    }
}
