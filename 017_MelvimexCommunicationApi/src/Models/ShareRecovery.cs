/*
 * Maps a JSON object holding an account key id, an optional label and subject, and a sent
 * timestamp, and keeps any members that have no matching property. Newtonsoft fills the private
 * extension dictionary while reading. The deserialized callback copies that dictionary to the
 * public AdditionalProperties, and the serializing callback copies the public one back before
 * writing. Unknown members therefore survive a read and write round trip, and Validate checks only
 * AccountKeyId and Sent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Api.Models {
    /// <summary>
    /// ShareRecovery
    /// </summary>
    public class ShareRecovery  {
        [JsonProperty("accountKeyId")]
        public string AccountKeyId {get; set;}

        [JsonProperty("label", NullValueHandling = NullValueHandling.Ignore)]
        public string Label {get; set;}

        [JsonProperty("messageSubject", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageSubject {get; set;}

        [JsonProperty("sent")]
        public DateTimeOffset Sent {get; set;}

        /// <summary>
        /// A separate copy of the extension data. Edits made here reach the output only through
        /// OnSerializing, which replaces the private dictionary with a copy of this one.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> AdditionalProperties { get; set; }
        [JsonExtensionData]
        private Dictionary<string, object> _additionalProperties { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) {
            // Stays null when the JSON held no unmapped members, so AdditionalProperties is then
            // left null too.
            if (_additionalProperties != null) {
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context) {
            // When AdditionalProperties is null, the private dictionary is left as it was, so
            // members captured by the last deserialization are still written out.
            if (AdditionalProperties != null) {
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
        }

        public static ValidatorString AccountKeyId_Validator = new ValidatorString(null, null, null, true);
        public static ValidatorString Label_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorString MessageSubject_Validator = new ValidatorString(null, null, null, false);
        public static ValidatorBase Sent_Validator = new ValidatorBase(true);

        /// <summary>
        /// Checks AccountKeyId, then Sent, and stops at the first failure. Label and MessageSubject
        /// are omitted from JSON when null and are not checked.
        /// </summary>
        public bool Validate() {
            if (!AccountKeyId_Validator.Validate(AccountKeyId)) { return false; }
            if (!Sent_Validator.Validate(Sent)) { return false; }
            return true;
        }
    }
}
