namespace Melvimex.Communication.Sign.Resources.Document;

using Api.Base;
using Newtonsoft.Json;

/// <summary>
/// Typed body of a 400 reply of the sign API.
/// </summary>
public class ErrorContent : ResponseContent
{
    [JsonProperty(PropertyName = "message")]
    public string Message { get; set; }
}
