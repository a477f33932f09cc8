namespace Melvimex.Communication.Sign.Resources.Document.Id.Prepare;

using Api.Base;
using Newtonsoft.Json;
using Melvimex.Communication.Sign.Models;

/// <summary>
/// Typed body for a 200 reply to a prepare call, holding the prepared document.
/// </summary>
public class PostOKContent : ResponseContent
{
    [JsonProperty(PropertyName = "documentDto")]
    public Document Document { get; set; }
}
