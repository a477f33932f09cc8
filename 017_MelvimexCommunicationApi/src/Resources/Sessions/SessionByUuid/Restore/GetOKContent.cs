using Newtonsoft.Json;
using System;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Resources.Sessions.SessionByUuid.Restore
{
    /// <summary>
    /// Body of a successful restore: the single handed-over token, checked against the same
    /// patterns used when storing.
    /// </summary>
    public class GetOKContent : ResponseContent
    {
        public static ValidatorString Token_Validator = new ValidatorString(null, null, "^eyJ[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+\\.[A-Za-z0-9-_+]+$|^Z\\d+\\.\\d+\\.\\d+\\.[A-Za-z0-9-_+/]+$", true);
        [JsonProperty("token")]
        public System.String Token { get; set; }

        /// <summary>
        /// Validate if the current object contains all required non-empty elements, and if they are within the expected boundaries
        /// </summary>
        /// <returns>True if the schema passed all validation, false otherwise</returns>
        public bool Validate()
        {
            // Only a present token that matches one of the two patterns passes.
            return Token_Validator.Validate(this.Token);
        }

    }
}
