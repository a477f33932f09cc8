/*
 * Describes one action as a flat JSON record with short keys: enum fields for the action kind and
 * handled mode, flags for blocking, handling, internal and server-side business rules, and strings
 * for the identifier, name, details and labels.
 */
using Newtonsoft.Json;
using Melvimex.Messages;

namespace Melvimex.Preferences
{
    public class MelvimexActionPreferences : MelvimexPreferencesBase
    {
        [JsonProperty("act")]
        public ActionType ActionType { get; set; }

        [JsonProperty("block")]
        public bool Blocking { get; set; }

        [JsonProperty("details")]
        public string Details { get; set; }

        [JsonProperty("hand")]
        public bool Handled { get; set; }

        [JsonProperty("mode")]
        public HandledMode HandledMode { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("int")]
        public bool Internal { get; set; }

        [JsonProperty("isServerSideBR")]
        public bool IsServerSideBusinessRule { get; set; }

        /// <summary>
        /// Here "acc" holds the accept label, while the access-right preferences use "acc" for a
        /// different property, so a key is unique only within one class.
        /// </summary>
        [JsonProperty("acc")]
        public string LabelAccept { get; set; }

        [JsonProperty("ignore")]
        public string LabelIgnore { get; set; }

        [JsonProperty("resolve")]
        public string LabelResolve { get; set; }

        [JsonProperty("learn")]
        public string LearnMore { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
