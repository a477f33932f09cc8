/*
 * Downloads, once per instance, a JSON list of test versions with per-version message maps, and
 * looks up the entry for the running build. The constructor's GetInfo fetches the remote location
 * with the configured User-Agent and deserializes it; any failure is logged at verbose level and
 * leaves the list null. GetMessagesForCurrentVersion reads the assembly's semantic version from
 * the system configuration and returns the messages of the first matching entry.
 * CurrentVersionIsTest is true only when such messages exist.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;

namespace Melvimex.Internal
{
    internal class MelvimexProductionInfo
    {
        private readonly ProductionInfoType _infoList;

        public MelvimexProductionInfo()
        {
            _infoList = GetInfo();
        }

        /// <summary>
        /// An entry that matches but has no message map still counts as not a test version.
        /// </summary>
        public bool CurrentVersionIsTest()
        {
            return GetMessagesForCurrentVersion() != null;
        }

        public Dictionary<string, string> GetMessagesForCurrentVersion()
        {
            string current = SystemConfigurationManager.Instance.Get().AssemblySemanticVersion;
            // We have a productioninfo object, do we have a version?
            if (_infoList?.ProductionInfoList != null)
            {
                // Find the entry for the current version.
                ProductionInfoData data = _infoList.ProductionInfoList.Find(k => k.CompareVersion(current));
                // Find returns the first match, so any later entries with the same version are
                // ignored.
                return data?.Messages;
            }

            return null;
        }

        public bool HasInfo()
        {
            return _infoList != null;
        }

        private ProductionInfoType GetInfo()
        {
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.Headers.Add("User-Agent", SystemConfigurationManager.Instance.Get().MelvimexUserAgent);
                    var bytes = webClient.DownloadData(MelvimexLocations.MelvimexProductionInfo);
                    string jsonData = Encoding.UTF8.GetString(bytes);
                    return JsonConvert.DeserializeObject<ProductionInfoType>(jsonData);
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e, ELogLevel.Verbose, account: null);
            }

            return null;
        }

        private class ProductionInfoData
        {
            [JsonProperty("message")] public Dictionary<string, string> Messages { get; set; }

            [JsonProperty("version")] public string Version { get; set; }

            /// <summary>
            /// Uses a trimmed exact comparison, the same as in the settings download: "2.0.1 "
            /// matches "2.0.1", but "2.0.1" does not match "2.0.1-beta". Blank input gives false.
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

                    return false;
                }
                catch
                {
                    // Version format error
                    return false;
                }
            }
        }

        #region json class
        private class ProductionInfoType
        {
            [JsonProperty("testversions")]
            public List<ProductionInfoData> ProductionInfoList { get; set; }
        }

        #endregion
    }
}
