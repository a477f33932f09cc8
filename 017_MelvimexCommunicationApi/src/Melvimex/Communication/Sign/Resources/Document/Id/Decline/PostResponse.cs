namespace Melvimex.Communication.Sign.Resources.Document.Id.Decline;

using Api.Base;

/// <summary>
/// Response to declining a document; it has no body.
/// </summary>
public class PostResponse : Response
{
}
