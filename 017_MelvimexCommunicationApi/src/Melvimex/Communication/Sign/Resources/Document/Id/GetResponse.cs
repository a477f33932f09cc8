namespace Melvimex.Communication.Sign.Resources.Document.Id;

using Api.Base;
using System.Net;
using System.Net.Http;

/// <summary>
/// Response to a document get. Only a 200 reply decodes; any other code gives null.
/// </summary>
public class GetResponse : Response
{
    private ResponseContent _typedContent;

    /// <summary>
    /// Returns the HTTP body content as a typed object, the type depends on the returned HTTP status code
    /// </summary>
    public override ResponseContent Content
    {
        // Caches the decoded body. A non-200 reply is read again on each access and still gives
        // null.
        get
        {
            if (_typedContent != null)
                return _typedContent;
            switch (StatusCode)
            {
                case HttpStatusCode.OK:
                    _typedContent = RawContent.ReadAsAsync<GetOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;

            }
            return _typedContent;
        }
    }

    /// <summary>
    /// Returns a typed response object, the response type equals GetOKContent() and returned HTTP status code equals 200.
    /// </summary>
    public virtual GetOKContent ContentOK
    {
        get
        {
            return Content as GetOKContent;
        }
    }
}
