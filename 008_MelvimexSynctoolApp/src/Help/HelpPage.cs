/*
 * One help page, stored in the help JSON under a page key. View ties the page to a settings view,
 * and OnNavigate shows it by default when IsDefault is set and SourceType matches.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.Help
{
    public class HelpPage
    {
        public string Body { get; set; }

        public List<HelpButton> Buttons { get; set; }

        public string Header { get; set; }

        [DefaultValue(false)]
        public bool IsDefault { get; set; }

        [DefaultValue(null)]
        public string Link { get; set; }

        /// <summary>
        /// In OnNavigate a null SourceType matches every source. The converter stores the enum as
        /// its name.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(null)]
        public EMelvimexLocalSyncSettingsType? SourceType { get; set; }

        public string View { get; set; }
    }
}
