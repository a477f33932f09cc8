namespace Melvimex.Communication.Sign.Resources.SigningOrders;

using Newtonsoft.Json;
using Melvimex.Communication.Sign.Models;

/// <summary>
/// Request body for a signing order call. It is sent as JSON with a single "signingOrders" array.
/// </summary>
public class PostRequestParameter
{

    /// <summary>
    /// De documenten + signing order die verstuurd worden.
    /// </summary>
    [JsonProperty(PropertyName = "signingOrders")]
    public ICollection<DocumentSigningOrder> SigningOrders { get; set; }
}
