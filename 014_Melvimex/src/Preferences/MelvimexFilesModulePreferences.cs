/*
 * Groups the file entries with the identifiers of hidden files. The constructor creates both lists
 * empty, so a new instance can be added to without null checks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Melvimex.Preferences
{
    public class MelvimexFilesModulePreferences : MelvimexPreferencesBase
    {
        public MelvimexFilesModulePreferences()
        {
            Files = new List<MelvimexFilePreferences>();
            HiddenFiles = new List<MelvimexFileIdPreferences>();
        }

        [JsonProperty("files")]
        public List<MelvimexFilePreferences> Files { get; set; }

        [JsonProperty("hid")]
        public List<MelvimexFileIdPreferences> HiddenFiles { get; set; }
    }
}
