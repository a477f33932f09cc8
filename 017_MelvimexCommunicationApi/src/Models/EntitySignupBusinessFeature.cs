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

    /// <summary>This model describes a MELVIMEX feature that can be active or inactive on a signup.</summary>
    public class EntitySignupBusinessFeature 
    {
        /// <summary>Unique feature identifier</summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>Readable feature name</summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>Whether the feature can be turned off/on in the MELVIMEX Mail App</summary>
        [JsonProperty("locked")]
        public bool Locked { get; set; }

        /// <summary>Whether the feature is turned on or off by default</summary>
        [JsonProperty("active")]
        public bool Active { get; set; }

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
        /// After reading, unknown keys are copied into a new dictionary, so edits to
        /// AdditionalProperties do not reach the private dictionary until the next write.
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
        /// Before writing, the public entries are copied back so they appear in the output. If
        /// AdditionalProperties is null, the previously read keys are written again.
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
        /// Id and Title are strings and may be null when their keys are missing from the JSON.
        /// </summary>
        public static ValidatorString Id_Validator = new ValidatorString(null, null, null, true);

        public static ValidatorString Title_Validator = new ValidatorString(null, null, null, true);

        /// <summary>
        /// Locked and Active are bools and default to false when their keys are missing from the
        /// JSON.
        /// </summary>
        public static ValidatorBase Locked_Validator = new ValidatorBase(true);

        public static ValidatorBase Active_Validator = new ValidatorBase(true);
        public bool Validate()
        {
            // The checks use &&, so they stop at the first field that fails.
            return Id_Validator.Validate(Id) && Title_Validator.Validate(Title) && Locked_Validator.Validate(Locked) && Active_Validator.Validate(Active);
        }
        #endregion
    }
}
#pragma warning restore 1591
