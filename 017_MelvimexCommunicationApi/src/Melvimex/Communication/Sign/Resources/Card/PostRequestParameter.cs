namespace Melvimex.Communication.Sign.Resources.Card;

using Newtonsoft.Json;
using Melvimex.Communication.Sign.Models;

/// <summary>
/// Request body for the card call: the documents the card is built for, sent as JSON.
/// </summary>
public class PostRequestParameter
{
    [JsonProperty(PropertyName = "cardDocumentInfos")]
    public ICollection<CardDocumentInfo> CardDocumentInfos { get; set; }
}
