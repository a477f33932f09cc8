namespace Melvimex.Communication.Sign.Resources.Document.Id.Prepare;

using Newtonsoft.Json;

/// <summary>
/// The e-mail addresses that sign and that review the document.
/// </summary>
public class PostRequestParameter
{
    [JsonProperty(PropertyName = "signers")]
    public ICollection<string> Signers { get; set; }

    [JsonProperty(PropertyName = "reviewers")]
    public ICollection<string> Reviewers { get; set; }
}
