/*
 * Holds the default access-right settings as a Json.NET preferences object, stored under the short
 * keys "pass", "acc" and "useacc".
 */
using Newtonsoft.Json;
using Melvimex.Messages;

namespace Melvimex.Preferences
{
    public class MelvimexAccessRightSetupPreferences : MelvimexPreferencesBase
    {
        [JsonProperty("pass")]
        public string DefaultAccessPassword { get; set; }

        [JsonProperty("acc")]
        public AccessRightType DefaultAccessRight { get; set; }

        [JsonProperty("useacc")]
        public bool UseAccesRights { get; set; }
    }
}
