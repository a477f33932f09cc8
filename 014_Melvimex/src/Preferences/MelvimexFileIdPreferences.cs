/*
 * Identifies a file by id, name and size, serialized under "id", "name" and "size".
 */
using Newtonsoft.Json;

namespace Melvimex.Preferences
{
    public class MelvimexFileIdPreferences : MelvimexPreferencesBase
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("size")]
        public long Size { get; set; }
    }
}
