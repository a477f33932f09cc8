namespace Melvimex.Communication.Sign.Resources.Document.Id.Sign;

using Api.Base;
using System.Net;
using System.Net.Http;

/// <summary>
/// Response to a sign call. Only a 200 reply decodes to a typed body.
/// </summary>
public class PostResponse: Response
{
    private ResponseContent _typedContent;
    
    /// <summary>
    /// Returns the HTTP body content as a typed object, the type depends on the returned HTTP status code
    /// </summary>
    public override ResponseContent Content
    {
        get
        {
            // Caches the decoded body. A reply other than 200 gives null.
            if (_typedContent != null)
                return _typedContent;
            switch (StatusCode)
            {
                case HttpStatusCode.OK:
                    _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                break;
                            
            }
            return _typedContent;
        }
    }
    
    /// <summary>
    /// Returns a typed response object, the response type equals PostOKContent() and returned HTTP status code equals 200.
    /// </summary>
    public virtual PostOKContent ContentOK
    {
        get
        {
            return Content as PostOKContent;
        }
    }
}
