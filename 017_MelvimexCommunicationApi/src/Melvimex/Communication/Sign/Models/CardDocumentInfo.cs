using Newtonsoft.Json;

namespace Melvimex.Communication.Sign.Models
{
    /// <summary>
    /// One document on the signing card: its sign API uuid and the file name shown on the card.
    /// </summary>
    public class CardDocumentInfo
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("filename")]
        public string Filename { get; set; }
    }
}
