namespace Melvimex.Communication.Sign.Resources.UserSignature;

using System.IO;

/// <summary>
/// The signature image to store, as raw bytes.
/// </summary>
public class PostRequestParameter
{
    public Stream ContentStream { get; set; }

    public long? ContentLength { get; set; }
}
