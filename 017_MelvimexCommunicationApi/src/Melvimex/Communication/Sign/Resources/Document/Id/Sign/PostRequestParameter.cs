namespace Melvimex.Communication.Sign.Resources.Document.Id.Sign;

using Newtonsoft.Json;
using Melvimex.Communication.Sign.Models;

/// <summary>
/// Request body for a sign call, sent as JSON.
/// </summary>
public class PostRequestParameter
{

public DocumentField DocumentField { get; set; }

}
