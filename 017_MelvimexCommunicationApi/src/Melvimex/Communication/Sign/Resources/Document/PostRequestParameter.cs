namespace Melvimex.Communication.Sign.Resources.Document;

using Api.Base;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Input for a PDF upload. The stream is read only when the request is sent.
/// </summary>
public class PostRequestParameter
{
    /// <summary>
    /// De content van de pdf
    /// </summary>
    public Stream ContentStream  { get; set; }

    /// <summary>
    /// De content length van de pdf in bytes
    /// </summary>
    public long? ContentLength { get; set; }
    
    /// <summary>
    /// De bestandnaam van het document
    /// </summary>
    public string ContentName { get; set; }
}
