/*
 * Body of a successful credential patch: creation time, description, active flag, username and
 * identifier, mapped from their JSON names, with one static validator per field.
 */
#pragma warning disable

using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;
using System;

namespace Melvimex.Communication.Api.Resources.Organization.SmtpCredentials.CredentialByUuid
{
    public class PatchOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        
        /// <summary>
        /// A DateTimeOffset keeps the offset carried by the JSON timestamp; a missing field leaves
        /// the default value.
        /// </summary>
        [JsonProperty("created")]
        public System.DateTimeOffset Created { get; set; }
            
        [JsonProperty("description")]
        public string Description { get; set; }
            
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }
            
        [JsonProperty("username")]
        public string Username { get; set; }
            
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// Uses &amp;&amp; and so stops at the first failing field: if Description fails, the
        /// Username and Uuid validators never run.
        /// </summary>
        public bool Validate()
        {
            return Created_Validator.Validate(Created)
                && Description_Validator.Validate(Description)
                && IsActive_Validator.Validate(IsActive)
                && Username_Validator.Validate(Username)
                && Uuid_Validator.Validate(Uuid);
        }

        
        /// <summary>
        /// The validators are static, so one instance is shared by every PatchOKContent, and
        /// replacing one changes the checks everywhere.
        /// </summary>
        public static Melvimex.Communication.Api.Base.ValidatorBase Created_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorString Description_Validator = new Melvimex.Communication.Api.Base.ValidatorString(72, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorBase IsActive_Validator = new Melvimex.Communication.Api.Base.ValidatorBase(true);
        public static Melvimex.Communication.Api.Base.ValidatorString Username_Validator = new Melvimex.Communication.Api.Base.ValidatorString(72, null, null, true);
        public static Melvimex.Communication.Api.Base.ValidatorString Uuid_Validator = new Melvimex.Communication.Api.Base.ValidatorString(null, null, null, true);
    }
}
