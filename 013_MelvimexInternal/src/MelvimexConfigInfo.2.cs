/*
 * Downloads a JSON document of versioned settings once, when an instance is built, and merges it
 * into a flat key-to-value map for a requested version. GetInfo fetches the remote config location
 * with the configured User-Agent, decodes the bytes as UTF-8 and deserializes them; any failure is
 * logged at verbose level and leaves the data null. GetConfigForVersion layers the entries: those
 * marked "all" first, then those whose version equals the requested one. A version-specific value
 * therefore replaces a shared value with the same key.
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
        private readonly ConfigInfoType _data;

        public MelvimexConfigInfo()
        {
            _data = GetInfo();
        }

        /// <summary>
        /// Returns a new dictionary on every call, empty when nothing was downloaded. Example: an
        /// "all" entry with timeout=30 and a "2.1" entry with timeout=60 give timeout=60 for "2.1"
        /// and timeout=30 for "2.0".
        /// </summary>
        public Dictionary<string, object> GetConfigForVersion(string version)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            if (HasInfo())
            {
                // First fetch configs for all versions
                try
                {
                    // Shared entries are matched after trimming and without regard to case, so "
                    // All " counts. Within one pass, a later entry overwrites an earlier entry's
                    // keys. A missing configs array makes the list null, and Where then throws;
                    // the catch logs that and the result stays empty.
                    _data.ProductionInfoList
                        .Where(d => !string.IsNullOrWhiteSpace(d.Version) && string.Equals(d.Version.Trim(), "all", StringComparison.OrdinalIgnoreCase))
                        .Map(d =>
                        {
                            d.Settings.Map(x =>
                            {
                                result[x.Key] = x.Value;
                            });
                        });
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }

                // Now specific versions.
                try
                {
                    // This pass has its own try, so a failure in the shared pass still lets the
                    // specific settings apply. A failure partway through keeps the keys already
                    // copied.
                    _data.ProductionInfoList
                    .Where(d => d.CompareVersion(version))
                    .Map(d =>
                    {
                        d.Settings.Map(x =>
                        {
                            result[x.Key] = x.Value;
                        });
                    });
                }
                catch(Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
            }

            return result;
        }

        public bool HasInfo()
        {
            return _data != null;
        }

        private ConfigInfoType GetInfo()
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers.Add("User-Agent", SystemConfigurationManager.Instance.Get().MelvimexUserAgent);
                    var bytes = webClient.DownloadData(MelvimexLocations.MelvimexConfigInfo);
                    string jsonData = Encoding.UTF8.GetString(bytes);
                    return JsonConvert.DeserializeObject<ConfigInfoType>(jsonData);
                }
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Verbose);
            }

            return null;
        }

        #region json classes

        private class ConfigInfoData
        {
            [JsonProperty("settings")]
            public Dictionary<string, object> Settings { get; set; }

            [JsonProperty("version")]
            public string Version { get; set; }

            /// <summary>
            /// Uses an exact ordinal match after trimming both sides: "1.2" matches neither "1.2.0"
            /// nor "V1.2", and a blank value on either side never matches.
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

        #endregion
    }
}
