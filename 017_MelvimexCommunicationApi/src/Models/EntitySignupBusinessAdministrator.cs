#pragma warning disable 1591

namespace Melvimex.Communication.Api.Models
{
    using System = global::System;
    using System.Collections.Generic;
    using System.Linq;
    using Melvimex.Communication.Api.Base;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Runtime.Serialization;

    /// <summary>The responsible person is a user that will have the ability to manage the account in the MELVIMEX app after the signup process is completed.</summary>
    public class EntitySignupBusinessAdministrator 
    {
        /// <summary>
        /// Name and Password are always written, even when null, because neither sets
        /// NullValueHandling.Ignore.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>The password for the administrator account. If you don't provide this we will generate a password and send it to the administrator in the welcome email</summary>
        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>Gets or sets additional properties</summary>
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// This is the public view of unknown JSON keys, held apart from the private dictionary
        /// that Newtonsoft fills and writes.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        #region Additional properties

        /// <summary>
        /// After reading, unknown keys are copied into a new dictionary, so later edits to one do
        /// not change the other.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            if (this._additionalProperties != null)
            {
                this.AdditionalProperties = this._additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Before writing, the public entries are copied back. A null AdditionalProperties leaves
        /// the private dictionary as it was.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            if (this.AdditionalProperties != null)
            {
                this._additionalProperties = this.AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        #endregion
        #region Validators
        /// <summary>
        /// Name and Password use separate validators with different first arguments: 255 for Name
        /// and 72 for Password.
        /// </summary>
        public static ValidatorString Name_Validator = new ValidatorString(255, 1, null, true);

        public static ValidatorString Password_Validator = new ValidatorString(72, 1, null, true);
        public bool Validate()
        {
            // Password is part of this check even though its summary describes it as optional.
            return Name_Validator.Validate(Name) && Password_Validator.Validate(Password);
        }
        #endregion
    }
}
#pragma warning restore 1591
