/*
 * A button on a help page, read from the help JSON together with its page;
 * HelpPageService.CheckCustomHelp reports any NextPage or NextSourcePage key that has no matching
 * page.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;

namespace Melvimex.Synctool.App.Help
{
    public class HelpButton
    {
        public string Caption { get; set; }

        [DefaultValue(null)]
        public string NextPage { get; set; }

        [DefaultValue(null)]
        public List<string> NextSourcePage { get; set; }

        /// <summary>
        /// StringEnumConverter reads and writes this value as the enum member's name, not its
        /// number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [DefaultValue(null)]
        public ENextSource? NextSourceSelector { get; set; }
    }
}
