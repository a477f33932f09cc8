/*
 * A JSON model pairing an enabled flag with a verification method type enum; Validate checks the
 * flag, then the type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// VerificationMethod
    /// </summary>
    public class VerificationMethod  {
        /// <summary>
        /// A plain bool, so an absent member reads as false, and the value is always written.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled {get; set;}

        [JsonProperty("type")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EVerificationMethodType Type {get; set;}


        public static ValidatorBase Enabled_Validator = new ValidatorBase(true);
        public static ValidatorBase Type_Validator = new ValidatorBase(true);

        /// <summary>
        /// Both properties are value types and both validators take true, so the checks run on
        /// values that are never null.
        /// </summary>
        public bool Validate() {
            if (!Enabled_Validator.Validate(Enabled)) { return false; }
            if (!Type_Validator.Validate(Type)) { return false; }
            return true;
        }

    }
}
