/*
 * Root of the downloaded JSON. Its "kill" array becomes the list of unsupported-version entries
 * that the validator searches in order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Melvimex.Internal.Support.DTO
{
    public class UnsupportedVersionsDTO
    {
#pragma warning disable CS0649
        [JsonProperty("kill")]
        public List<UnsupportedVersionData> UnsupportedVersions { get; set; }
#pragma warning restore CS0649
    }
}
