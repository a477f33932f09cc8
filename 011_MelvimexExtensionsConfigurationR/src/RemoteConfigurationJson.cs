/*
 * Shape of the remote JSON: a "configs" array of string maps, of which the store uses only the
 * first.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Melvimex.Extensions.Configuration.Remote
{
    internal class RemoteConfigurationJson
    {
        [JsonPropertyName("configs")]
        public List<Dictionary<string, string>> Configs { get; set; } = new List<Dictionary<string, string>>();
    }
}
