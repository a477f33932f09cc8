/*
 * Holds application-wide switches: experimental and testing features, help page and version
 * overrides, analytics upload settings, a default phone region and a per-instance identifier.
 */
using System;
using System.ComponentModel;

namespace Melvimex.Synctool.Worker.Common
{
    [Serializable]
    public class ApplicationSettings
    {
        [DefaultValue(false)]
        public bool ExperimentalFeatures { get; set; }

        [DefaultValue(false)]
        public bool TestingFeatures { get; set; }

        [DefaultValue(null)]
        public string HelpPageLocation { get; set; }

        [DefaultValue(null)]
        public string ActiveVersionOverride { get; set; }

        [DefaultValue(false)]
        public bool IgnoreVersionChecker { get; set; }

        [DefaultValue(false)]
        public bool SendAnalytics { get; set; }

        /// <summary>
        /// DefaultValue only records the default as metadata; the initializer is what actually sets
        /// it, so both must be changed together.
        /// </summary>
        [DefaultValue("https://analytics-collector.example")]
        public string AnalyticsApiUrl { get; set; } = "https://analytics-collector.example";

        [DefaultValue(true)]
        public bool AnalyticsBase64Encode { get; set; } = true;

        [DefaultValue(true)]
        public bool AnalyticsIsHttps { get; set; } = true;

        [DefaultValue(443)]
        public int AnalyticsPort { get; set; } = 443;

        [DefaultValue("NL")]
        public string DefaultPhoneRegion { get; set; } = "NL";

        /// <summary>
        /// A new GUID is generated whenever an instance is constructed, so the value persists only
        /// if a loaded value overwrites it.
        /// </summary>
        public string InstanceId { get; set; } = Guid.NewGuid().ToString();
    }
}
