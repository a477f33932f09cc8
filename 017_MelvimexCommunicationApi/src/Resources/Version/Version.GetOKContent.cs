/*
 * Holds the JSON body of a successful version response: two version strings, an optional
 * backendSha value, and any JSON keys the class does not declare. While reading, Newtonsoft puts
 * unknown keys into the private extension dictionary, and the two callbacks copy them to and from
 * the public AdditionalProperties. Validate checks only the two version strings.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Models;

namespace Melvimex.Communication.Api.Resources.Version
{
    public class GetOKContent : Melvimex.Communication.Api.Base.ResponseContent
    {
        public static ValidatorString BackendVersion_Validator = new ValidatorString(default(int?), default(int?), default(string), true);
        /// <summary>
        /// There is no NullValueHandling here, so a null BackendVersion is written as an explicit
        /// null, unlike backendSha, which is left out.
        /// </summary>
        [JsonProperty("backendVersion")]
        public string BackendVersion { get; set; }

        public static ValidatorString BackendSha_Validator = new ValidatorString(default(int?), default(int?), default(string), false);
        [JsonProperty("backendSha", NullValueHandling = NullValueHandling.Ignore)]
        public string BackendSha { get; set; }

        public static ValidatorString ApiVersion_Validator = new ValidatorString(default(int?), default(int?), default(string), true);
        [JsonProperty("apiVersion")]
        public string ApiVersion { get; set; }

        [JsonIgnore()]
        public Dictionary<string, object> AdditionalProperties { get; set; }

        [JsonExtensionData()]
        private Dictionary<string, object> _additionalProperties { get; set; }

        /// <summary>
        /// Runs after reading and copies the captured keys into a new public dictionary, so adding
        /// or removing entries there does not change the private one until the next write.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            if (_additionalProperties != null)
                AdditionalProperties = _additionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
            }

        /// <summary>
        /// Runs before writing. If AdditionalProperties is null, the private dictionary keeps any
        /// keys captured earlier and those are written as they are.
        /// </summary>
        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            if (AdditionalProperties != null)
                _additionalProperties = AdditionalProperties.ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        public bool Validate()
        {
            // The && stops at the first failure, so ApiVersion is checked only when BackendVersion
            // passes.
            return (BackendVersion_Validator.Validate(BackendVersion)
                && ApiVersion_Validator.Validate(ApiVersion));
        }

        public GetOKContent() { }
    }
}
