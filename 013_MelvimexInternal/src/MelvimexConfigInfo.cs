/*
 * Downloads one remote JSON document of per-version settings when the object is constructed and
 * merges those settings for a requested version. The constructor calls GetInfo, which sends the
 * configured user agent, decodes the response as UTF-8 and deserializes it into ConfigInfoType.
 * Any failure leaves the data null, which HasInfo reports. GetConfigForVersion first copies the
 * settings of entries whose version is "all", then the settings of entries matching the requested
 * version, so version-specific values overwrite general ones that share a key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;

namespace Melvimex.Internal
{
    internal class MelvimexConfigInfo
    {
        /// <summary>
        /// Null when the download or the parse failed; it is assigned only in the constructor, so
        /// one instance never refetches.
        /// </summary>
        private readonly ConfigInfoType _data;

        public MelvimexConfigInfo()
        {
            _data = GetInfo();
        }

        /// <summary>
        /// Example: an "all" entry with {a:1, b:2} and a "1.2" entry with {b:3} give {a:1, b:3} for
        /// "1.2". Without info the result is an empty dictionary, not null.
        /// </summary>
        public Dictionary<string, object> GetConfigForVersion(string version)
        {
            var data = new Dictionary<string, object>();

            if (HasInfo())
            {
                try
                {
                    // The "all" match trims the version and ignores case. Each pass has its own
                    // try, so a failure here is logged and the version pass still runs on whatever
                    // was copied so far.
                    _data.ProductionInfoList.Where(d => !string.IsNullOrWhiteSpace(d.Version) && string.Equals(d.Version.Trim(), "all", StringComparison.OrdinalIgnoreCase)).Map(d =>
                    {
                        d.Settings.Map(x => data[x.Key] = x.Value);

                    });
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }

                try
                {
                    // This pass must run after the "all" pass because later writes to the same key
                    // win.
                    _data.ProductionInfoList.Where(d => d.CompareVersion(version)).Map(d =>
                    {
                        d.Settings.Map(x => data[x.Key] = x.Value);

                    });
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
            }

            return data;
        }

        public bool HasInfo()
        {
            return _data != null;
        }

        /// <summary>
        /// Returns null after logging at debug level, so an unreachable server leaves the instance
        /// without info rather than failing construction.
        /// </summary>
        private ConfigInfoType GetInfo()
        {
            try
            {
                using (var wc = new WebClient())
                {
                    wc.Headers.Add(HttpRequestHeader.UserAgent, SystemConfigurationManager.Instance.Get().MelvimexUserAgent);
                    byte[] data = wc.DownloadData(MelvimexLocations.MelvimexConfigInfo);
                    var err = Encoding.UTF8.GetString(data);
                    return JsonConvert.DeserializeObject<ConfigInfoType>(err);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Debug);
            }

            return null;
        }

        private class ConfigInfoData
        {
            [JsonProperty("settings")]
            public Dictionary<string, object> Settings { get; set; }

            [JsonProperty("version")]
            public string Version { get; set; }

            /// <summary>
            /// Exact match after trimming, and case-sensitive: "1.2" does not match "1.2.0" or "
            /// 1.2 " with different casing. A blank value on either side never matches.
            /// </summary>
            public bool CompareVersion(string version)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(version) || string.IsNullOrWhiteSpace(Version))
                    {
                        return false;
                    }

                    if (version.Trim() == Version.Trim())
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }

                return false;
            }
        }

        private class ConfigInfoType
        {
            [JsonProperty("configs")]
            public List<ConfigInfoData> ProductionInfoList { get; set; }
        }
    }
}
