using System.Collections.Generic;
using Newtonsoft.Json;
using Melvimex.Communication.Api.Base;

namespace Melvimex.Communication.Sign.Models
{
    /// <summary>
    /// The order in which the recipients of one document sign it; no items means no signing order.
    /// </summary>
    public class DocumentSigningOrder
    {
        [JsonProperty("uuid")]
        public string Uuid { get; set; }

        [JsonProperty("signingOrderItems")]
        public ICollection<SigningOrderItem> SigningOrderItems { get; set; }
    }

    /// <summary>
    /// One recipient's place in a signing order.
    /// </summary>
    public class SigningOrderItem
    {
        [JsonProperty("signingOrder")]
        public int SigningOrder { get; set; }

        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty("role")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public EDocumentRecipientRole Role { get; set; }
    }
}
