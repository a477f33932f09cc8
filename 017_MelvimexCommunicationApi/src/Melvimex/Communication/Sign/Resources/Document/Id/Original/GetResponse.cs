namespace Melvimex.Communication.Sign.Resources.Document.Id.Original;

using Api.Base;

/// <summary>
/// Response to a download of the original document; the file is in RawContent.
/// </summary>
public class GetResponse : Response
{
}
