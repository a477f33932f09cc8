/*
 * One entry of the unsupported-versions JSON: a version pattern, and messages keyed by language.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Melvimex.Internal.Support.DTO
{
    public class UnsupportedVersionData
    {
#pragma warning disable CS0649
        [JsonProperty("message")]
        public Dictionary<string, string> Messages { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }
#pragma warning restore CS0649

        /// <summary>
        /// Matches when the trimmed strings are equal, or when Version starts with "&lt;=" and the
        /// parsed given version is at most the parsed bound. For example, "&lt;=4.1.0" matches
        /// "4.0.5" but not "4.2". Blank input, text that System.Version cannot parse such as
        /// "4.0.5-beta", and any other pattern all give false.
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

                if (Version.Trim().StartsWith("<="))
                {
                    var minVersion = new Version(Version.Trim().Substring(2));
                    var currentVersion = new Version(version);

                    return currentVersion <= minVersion;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }
    }
}
