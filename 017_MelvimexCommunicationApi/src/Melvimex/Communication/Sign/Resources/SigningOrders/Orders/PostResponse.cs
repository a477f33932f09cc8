namespace Melvimex.Communication.Sign.Resources.SigningOrders.Orders;

using Api.Base;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;

/// <summary>
/// Response to a signing order post. Only a 200 reply is decoded into a typed body.
/// </summary>
public class PostResponse: Response
{
    private ResponseContent _typedContent;

    /// <summary>
    /// Returns the HTTP body content as a typed object, the type depends on the returned HTTP status code
    /// </summary>
    public override ResponseContent Content
    {
        // The body is read once and then cached. For status codes other than 200 this stays null,
        // so every call reads again and gets null again.
        get
        {
            if (_typedContent != null)
                return _typedContent;
            switch (StatusCode)
            {
                case HttpStatusCode.OK:
                    // This blocks the calling thread until the body is read. ConfigureAwait(false)
                    // stops the read from coming back to a captured context, which avoids a
                    // deadlock on a UI or ASP.NET thread.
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
