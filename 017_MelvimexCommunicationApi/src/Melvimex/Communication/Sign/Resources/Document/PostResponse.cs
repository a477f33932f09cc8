namespace Melvimex.Communication.Sign.Resources.Document;

using Api.Base;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;

/// <summary>
/// Response to a document upload. A 200 reply decodes to PostOKContent and a 400 reply to
/// ErrorContent. Other codes give null.
/// </summary>
public class PostResponse : Response
{
    private ResponseContent _typedContent;

    /// <summary>
    /// Returns the HTTP body content as a typed object, the type depends on the returned HTTP status code
    /// </summary>
    public override ResponseContent Content
    {
        // The body is decoded at most once and cached after that. The content stream can only be
        // read once, so RawContent should not be read directly after this.
        get
        {
            if (_typedContent != null)
                return _typedContent;
            switch (StatusCode)
            {
                case HttpStatusCode.OK:
                    // Blocks until the body is read. ConfigureAwait(false) keeps a captured
                    // context from deadlocking.
                    _typedContent = RawContent.ReadAsAsync<PostOKContent>().ConfigureAwait(false).GetAwaiter().GetResult();
                    break;

                case HttpStatusCode.BadRequest:
                    _typedContent = RawContent.ReadAsAsync<ErrorContent>().ConfigureAwait(false).GetAwaiter().GetResult();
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

    /// <summary>
    /// Returns a typed response object, the response type equals ErrorContent() and returned HTTP status code equals 400.
    /// </summary>
    public virtual ErrorContent ContentError
    {
        get
        {
            return Content as ErrorContent;
        }
    }
}
