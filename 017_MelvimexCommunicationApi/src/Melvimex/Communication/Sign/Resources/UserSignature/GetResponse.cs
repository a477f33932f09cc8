namespace Melvimex.Communication.Sign.Resources.UserSignature;

using Api.Base;

/// <summary>
/// Response to reading the signature image; the image is in RawContent.
/// </summary>
public class GetResponse : Response
{
}
