using Melvimex.Communication.Api.Base;
using Newtonsoft.Json;

namespace Melvimex.Communication.Sign.Models
{
    /// <summary>
    /// A reviewer or signer of a document and how far their signing is.
    /// </summary>
    public class DocumentRecipient
    {
        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("role")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDocumentRecipientRole Role { get; set; }

        [JsonProperty("signingStatus")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDocumentRecipientSigningStatus SigningStatus { get; set; }
    }
}
