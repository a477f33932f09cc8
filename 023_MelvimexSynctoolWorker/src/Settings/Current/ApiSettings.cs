/*
 * Holds the API key, the API address and a filter (on or off, positive or negative, text and
 * variable) for XML storage. The address starts out as a static HTTPS default URL.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Melvimex.Synctool.Worker.Settings.Current
{
    public class ApiSettings
    {
        [DefaultValue(null)]
        [Encryptable]
        [TemplateRemove]
        public string ApiKey { get; set; }

        public bool ApplyFilter { get; set; }

        /// <summary>
        /// A stored file with no ApiURI element keeps the default URL set by the initializer.
        /// </summary>
        [DefaultValue(null)]
        [Encryptable(Version = 2)]
        [TemplateRemove]
        public string ApiURI { get; set; } = DefaultMelvimexApiUrl;

        [XmlIgnore]
        public static string DefaultMelvimexApiUrl { get; } = $"{Uri.UriSchemeHttps}://app.melvimex.com/api/";

        public bool AsPositiveFilter { get; set; } = true;

        public string FilterText { get; set; }

        public string FilterVariable { get; set; }
    }
}
