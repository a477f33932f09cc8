namespace Melvimex.Communication.Sign.Resources.UserSignature;

using Api.Base;

/// <summary>
/// Response to storing the signature image; it has no body.
/// </summary>
public class PostResponse : Response
{
}
