namespace Melvimex.Communication.Sign.Resources.Document.Id.Prepare;

using Api.Base;
using System.Net;
using System.Net.Http;

/// <summary>
/// Response to a prepare call. Only a 200 reply decodes; any other code gives null.
/// </summary>
public class PostResponse : Response
{
    private ResponseContent _typedContent;

    public override ResponseContent Content
    {
        get
        {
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

    public virtual PostOKContent ContentOK
    {
        get
        {
            return Content as PostOKContent;
        }
    }
}
