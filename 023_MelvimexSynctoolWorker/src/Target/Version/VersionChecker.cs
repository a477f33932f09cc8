/*
 * Decides whether the running product version is still supported and whether it is the newest. It
 * fetches a JSON list of active versions through a proxy-aware web client, optionally replaced by
 * a local override file. The parsed list is cached in static fields shared by all instances and is
 * read again when it is missing or older than 30 minutes. A failed read leaves it null, so the
 * next Check tries again. Check returns null when no list is available, and a default all-true
 * result when the application settings ask to skip the check.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Proxy;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Target.Version
{
    internal class VersionChecker : WorkerBase, IVersionChecker
    {
        /// <summary>
        /// Advanced only when Read parses a non-null list, which starts the 30-minute reuse window.
        /// </summary>
        private static DateTimeOffset _lastChecked = DateTimeOffset.MinValue;

        private static ActiveListType _activeList;

        public VersionChecker(SyncSettings settings, TypeRegistery factories) : base(settings, factories)
        {
        }

        public async Task<VersionCheckResult> Check(ISyncProgress progress, bool withError)
        {
            // Skipping returns a fresh result whose defaults mark the version as active and
            // latest, with no network access.
            if(_factories.GetObject<ApplicationSettings>()?.IgnoreVersionChecker == true)
            {
                return new VersionCheckResult();
            }
            // Example: a list read 31 minutes ago is read again, while one read 10 minutes ago is
            // reused without reporting status.
            if (_activeList == null || DateTimeOffset.Now - _lastChecked > TimeSpan.FromMinutes(30))
            {
                progress.ReportStatus("Checking synctool version", EEventId.CheckingVersion);
                _activeList = await Read();
            }
            if(_activeList == null)
            {
                return null;
            }
            string currentVersion = SyncGlobalConstants.ProductVersion;
            // Active only if some entry's version string equals the current one after trimming; no
            // numeric ordering is used here. A missing list means inactive.
            bool isActive = _activeList.ActiveList?.Any(v => CompareVersion(v.Version, currentVersion, false)) == true;
            string latest = _activeList.LatestVerion;
            if (withError && !isActive)
            {
                progress.ReportError(_activeList?.LatestMessage ?? "This version is no longer supported, please get the latest version.", true, EEventId.CheckingVersionNotActiveError);
            }
            // IsLatest is true when the list names no latest version, or when the latest is not
            // newer than the current one, for example latest 2.1 with current 2.3.
            return new VersionCheckResult()
            {
                IsActive = isActive,
                IsLatest = latest == null || CompareVersion(latest, currentVersion, true),
                LatestVersion = latest,
                InactiveMessage = _activeList?.LatestMessage,
                LatestLocation = _activeList?.LatestLocation,
            };
        }

        private async Task<ActiveListType> Read()
        {
            try
            {
                using (WebClient client = ConnectionUtils.GetProxyableWebClient(_settings?.ProxySettings))
                {
                    client.Headers.Add("User-Agent", SyncGlobalConstants.UserAgentString);
                    // The download always runs first. If the override setting names an existing
                    // file, its bytes then replace the downloaded ones, so the file is read only
                    // after a download succeeds.
                    byte[] data = await client.DownloadDataTaskAsync(SyncGlobalConstants.ActiveVersionLocation);
                    string localToolDefinitionLocation = _factories.GetObject<ApplicationSettings>()?.ActiveVersionOverride;
                    if (localToolDefinitionLocation != null && System.IO.File.Exists(localToolDefinitionLocation))
                    {
                        data = System.IO.File.ReadAllBytes(localToolDefinitionLocation);
                    }
                    // The payload is decoded as UTF-8 and mapped through the JsonProperty names
                    // below; a JSON null yields a null result.
                    ActiveListType result = JsonConvert.DeserializeObject<ActiveListType>(Encoding.UTF8.GetString(data));
                    if (result != null)
                    {
                        _lastChecked = DateTimeOffset.Now;
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                // Any network, file or parse failure is logged as a warning and becomes null,
                // which Check passes on as a null result.
                _logger.LogError("Error while checking version.", e, ESyncLogLevel.Warning);
                return null;
            }
        }

        /// <summary>
        /// Strings that are equal after trimming always match. With newerIsTrue set, both strings
        /// are also parsed as System.Version, and true means version1 is not newer than version2.
        /// Blank input, a parse failure, or any difference when newerIsTrue is false gives false.
        /// </summary>
        private bool CompareVersion(string version1, string version2, bool newerIsTrue)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(version1) || string.IsNullOrWhiteSpace(version2))
                {
                    return false; // Ongeldige versies kunnen niet worden vergeleken
                }
                if (version1.Trim() == version2.Trim())
                {
                    return true; // versies zijn hetzelfde
                }
                if (newerIsTrue)
                {
                    System.Version v1 = new System.Version(version1);
                    System.Version v2 = new System.Version(version2);
                    return v1.CompareTo(v2) <= 0;
                }
            }
            catch
            {
            }
            return false;
        }

        private class ActiveData
        {
            [JsonProperty("version")]
            public string Version { get; set; }
        }

        /// <summary>
        /// Shape of the downloaded JSON document. The attributes fix the property names, so
        /// renaming the C# properties does not change the format.
        /// </summary>
        private class ActiveListType
        {
            [JsonProperty("active")]
            public List<ActiveData> ActiveList { get; set; }
            [JsonProperty("latestLocation")]
            public string LatestLocation { get; set; }
            [JsonProperty("latestMessage")]
            public string LatestMessage { get; set; }
            [JsonProperty("latestVersion")]
            public string LatestVerion { get; set; }
        }
    }
}
