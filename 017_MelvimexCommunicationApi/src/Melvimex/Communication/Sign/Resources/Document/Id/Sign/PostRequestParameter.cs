namespace Melvimex.Communication.Sign.Resources.Document.Id.Sign;

using Newtonsoft.Json;
using Melvimex.Communication.Sign.Models;

/// <summary>
/// Request body for a sign call, sent as JSON.
/// </summary>
public class PostRequestParameter
{

public DocumentField DocumentField { get; set; }

/// <summary>
/// Always true: the body has no rules, so OnValidationError is never raised for it.
/// </summary>
public bool Validate()
{
    return true;
}

}
