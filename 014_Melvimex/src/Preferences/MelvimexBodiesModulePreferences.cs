/*
 * Stores the original recipients and subject as two plain strings, serialized under their full
 * property names.
 */
using Newtonsoft.Json;

namespace Melvimex.Preferences
{
    public class MelvimexBodiesModulePreferences : MelvimexPreferencesBase
    {
        [JsonProperty("originalRecipients")]
        public string OriginalRecipients { get; set; }

        [JsonProperty("originalSubject")]
        public string OriginalSubject { get; set; }
    }
}
