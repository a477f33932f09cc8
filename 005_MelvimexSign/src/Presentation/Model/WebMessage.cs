/*
 * Holds the "type" field read from a JSON web message.
 */
using Newtonsoft.Json;

namespace Melvimex.Sign.Presentation.Model;

public class WebMessage
{
    [JsonProperty("type")]
    public string Type { get; set; }
}
