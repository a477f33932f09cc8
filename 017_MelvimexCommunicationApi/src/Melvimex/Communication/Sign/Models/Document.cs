using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;

namespace Melvimex.Communication.Sign.Models
{
    /// <summary>
    /// A document as the sign API describes it.
    /// </summary>
    public class Document
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("status")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDocumentStatus Status { get; set; }

        [JsonProperty("originalDocumentId")]
        public string OriginalDocumentId { get; set; }

        [JsonProperty("signedDocumentId")]
        public string SignedDocumentId { get; set; }

        [JsonProperty("size")]
        public long? Size { get; set; }

        [JsonProperty("totalPages")]
        public int? TotalPages { get; set; }
    }
}
